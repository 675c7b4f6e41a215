/*
 * Runs the main editor and viewer window: each section of a music document is built into a grid,
 * and the grids are stacked as rows of mgBase. _grids keeps each grid paired with its section in
 * the same order as the rows and as mgBase.Children, and the code uses a grid's row number as its
 * _grids index. Key, mouse and command handlers work through flat cell lists that
 * buildEditableCellCollections rebuilds after each structural change, and undo and redo store
 * snapshots of all sections. Loading, saving and the title bar compare a hash of the built
 * document with the last loaded or saved one. Worker tasks repeat licence checks, load the
 * blank-line section and check for updates, and hand UI work back through the Dispatcher.
 */
namespace CyteTro
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Printing;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Xml;
    using Cymevik.Core;
    using RenneTo.MusicEditor.Core;
    using RenneTo.MusicEditor.UI;
    using RenneTo.MusicEditor.UI.Properties;
    using Microsoft.Win32;
    using ObreliaSoftware.Utilities;
    using Syncfusion.Windows.Tools.Controls;
    using LicenseManager = global::LicenseManager;
    using Activation.Dialogs;

    internal sealed partial class MainWindow : Window, IDisposable
    {
        internal static string ClipboardDataType;
        private static string MediaPlayerTabTitle;
        private static string BaseTitle;
        private static string ReaderTitle;
        private static string EditorTitle;
        private static string SectionDefinitionsFolder;
        private static string ValidationErrorMessage;
        private static int MinValidationThreadWait;
        private static int MaxValidationThreadWait;
        private static double NormalPageMargin;
        private static double SmallPageMargin;
        private static string _badShortcutFiles;
        private static string DefaultFont;
        private static int MaxUndoHistory;

        /// <summary>
        /// One entry per document row, holding the grid and the section it was built from; entry i
        /// is in row i of mgBase and is child i of mgBase.Children. createBlankGrid, moveGrid and
        /// DeleteSectionCommand keep these three in step.
        /// </summary>
        private List<GridElement> _grids = new List<GridElement>();
        /// <summary>
        /// Cap on openFiles, read once from Settings.Default.MaxRecentSections in the constructor.
        /// </summary>
        internal readonly int MaxOpenFiles;
        /// <summary>
        /// Recently inserted sections, newest first, filled from the JSON in
        /// Settings.Default.RecentSections and kept up to date by addRecentSection.
        /// </summary>
        internal readonly List<MusicSection> openFiles = new List<MusicSection>();
        /// <summary>
        /// Section that InsertBlankLineCommand clones. It is written on a worker task by
        /// loadCurrentSection, so readers wait on _currentSectionLoadedEvent first.
        /// </summary>
        private MusicSection _currentSection;
        /// <summary>
        /// Page-break template built once in the constructor; InsertPageBreakCommand inserts a
        /// clone of it each time.
        /// </summary>
        private readonly MusicSection _blankSection;
        /// <summary>
        /// Length cap for _recentDocuments, applied when settings are read and in
        /// addRecentDocument.
        /// </summary>
        private readonly int _maxRecentDocuments;
        /// <summary>
        /// Recent document paths, newest first and matched case-insensitively; the File menu and
        /// the open button's pop-up menu list them.
        /// </summary>
        private readonly List<string> _recentDocuments;
        /// <summary>
        /// Media files opened in the player this session, newest first; the player offers them.
        /// </summary>
        private readonly List<string> _recentMedia = new List<string>();
        /// <summary>
        /// _editableCells holds Note cells, _simpleCells lyric cells and _textCells the cells
        /// that are tab stops, all in document order. Each index dictionary maps a cell to its position
        /// in its list, and _cellGridIndices indexes _textCells.
        /// </summary>
        private List<MusicCellTextBox> _editableCells = new List<MusicCellTextBox>();
        private Dictionary<MusicCellTextBox, int> _editableCellIndices = new Dictionary<MusicCellTextBox, int>();
        private List<MusicCellTextBox> _simpleCells = new List<MusicCellTextBox>();
        private Dictionary<MusicCellTextBox, int> _simpleCellIndices = new Dictionary<MusicCellTextBox, int>();
        private List<MusicCellTextBox> _textCells = new List<MusicCellTextBox>();
        /// <summary>
        /// Cells of the current range. Null means no range, which clearAllSelectedCells requires to
        /// be false; an empty list also counts as no range for IsRangeSelected.
        /// </summary>
        private List<MusicCellTextBox> _selectedCells;
        /// <summary>
        /// _selectionStart and _selectionEnd are positions in _textCells of the range anchor and
        /// its moving end, -1 when there is no range; clearAllSelectedCells resets both.
        /// </summary>
        private int _selectionStart = -1;
        private int _selectionEnd = -1;
        private Dictionary<MusicCellTextBox, int> _cellGridIndices = new Dictionary<MusicCellTextBox, int>();
        /// <summary>
        /// Hash of the document as last loaded or saved. Null means nothing is saved yet, so
        /// hasUnsavedChanges reports changes whenever a section exists.
        /// </summary>
        private byte[] _lastDocument;
        /// <summary>
        /// Title read from a loaded file; used as the document description and print title, and
        /// cleared by NewFileCommand.
        /// </summary>
        private string _longTitle;
        /// <summary>
        /// Path of the open file. Null or empty means a new document: SaveDocument then asks for a
        /// path and LoadDocument loads into this window.
        /// </summary>
        private string _lastDocumentPath;
        /// <summary>
        /// A fresh key for each window, used by both CopyToClipboard and PasteFromClipboard for the
        /// encoded cell format.
        /// </summary>
        private readonly string _clipboardKey = Guid.NewGuid().ToString();
        /// <summary>
        /// Cell that last got focus. musicCell_LostFocus does not clear it, so commands still act
        /// on it while a menu, toolbar or lbl_FocusTarget has focus.
        /// </summary>
        private MusicCellTextBox _lastFocusedCell;
        /// <summary>
        /// Grid that last held keyboard focus, set by grid_IsKeyboardFocusWithinChanged; its row
        /// number is used as its index into _grids.
        /// </summary>
        private Grid _currentFocusedGrid;
        private bool _showGridLines;
        /// <summary>
        /// Print orientation; saved with the document and used by getPrintableSize and
        /// printDocument.
        /// </summary>
        private bool _isLandscape;
        /// <summary>
        /// Read once from an application property in the constructor; it picks the grid builder,
        /// the menus and whether anything counts as unsaved.
        /// </summary>
        private readonly bool _viewerMode;
        /// <summary>
        /// Press-and-hold timer on the open button: if the button is still down when the 500 ms
        /// interval ends, the tick shows the recent-documents menu.
        /// </summary>
        private readonly DispatcherTimer _openFileTimer = new DispatcherTimer();
        private bool _autoTab;
        /// <summary>
        /// Set to stop runLicenseValidation; the loop's WaitOne on it is also its pause between
        /// checks.
        /// </summary>
        private ManualResetEvent _validationThreadExitingEvent = new ManualResetEvent(false);
        /// <summary>
        /// Reset while loadCurrentSection runs and set when it ends; InsertBlankLineCommand and
        /// OnClosing block on it.
        /// </summary>
        private ManualResetEvent _currentSectionLoadedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Lets a new status message cancel the timed clear of an older one; see showStatusMessage.
        /// </summary>
        private AutoResetEvent _statusMessageEvent = new AutoResetEvent(false);
        /// <summary>
        /// The licence-check loop started at the end of the constructor; disposeFields waits on it
        /// for a limited time.
        /// </summary>
        private Task _validationTask;
        /// <summary>
        /// Starts false. Each EditAutoOctaveItem_Checked call flips it rather than reading the menu
        /// item, and createBlankGrid passes it to every new cell through SetOverwriting.
        /// </summary>
        private bool _autoOctave;
        /// <summary>
        /// Page margin used for printing and stored in documents; the margin menu items and
        /// loadMusicDocument set it from pool values.
        /// </summary>
        private double _docMargin = ConstantPool.ReadDouble(4360);
        /// <summary>
        /// Font catalog loaded from a file beside the executable; keys are font names and values
        /// are the families put on mgBase.
        /// </summary>
        private FontCatalog _segoeUiIndices = loadSegoeUiIndices();
        /// <summary>
        /// Font name stored in saved documents; the Loaded handler takes it from mgBase, and
        /// HandleFontFamilyClicked changes it.
        /// </summary>
        private string _selectedFont;
        /// <summary>
        /// Active expansion set, mapping a typed key to its choices. Null turns expansion off;
        /// HandleTextExpansionSelectionChanged sets it.
        /// </summary>
        private ReadOnlyDictionary<string, ExpansionPair[]> _selectedExpansions;
        /// <summary>
        /// Combo index of the chosen expansion set; the constructor restores it by name, OnClosing
        /// saves the name at this index, and restoreShortcutExpansionSelection reselects it.
        /// </summary>
        private int _selectedExpansionIndex;
        /// <summary>
        /// Undo depth at the last save; SaveDocument sets it and NewFileCommand zeroes it.
        /// </summary>
        private int _savedUndoCount;
        /// <summary>
        /// Undo and redo stacks with sizes from the pool. Each UndoRecord holds every section in
        /// serialised form, so one record is the whole document.
        /// </summary>
        private FixedSizeStack<UndoRecord> _undoRecords = new FixedSizeStack<UndoRecord>(ConstantPool.ReadInt32(4368), null);
        private FixedSizeStack<UndoRecord> _redoRecords = new FixedSizeStack<UndoRecord>(ConstantPool.ReadInt32(4372), null);

        /// <summary>
        /// Reads settings into fields and menu states, restores the window layout, fills the
        /// expansion combo and starts the licence worker. Opening a startup file is left to the
        /// Loaded handler.
        /// </summary>
        public MainWindow()
        {
            try
            {
                // InitializeComponent creates the named elements used below, so it must come
                // first.
                InitializeComponent();
                fontColorPicker.AddColorChangedHandler(FontColorPicker_ColorChanged);
                // The delegate returns the live list, which HandleMediaPlayerFileChanged reorders
                // in place.
                mediaPlayer.SetPlaylistProvider(() => _recentMedia);

                AppLogger.DebugMasked(StringPool.Get(18761) + _segoeUiIndices.Count, false);
                // The default family goes on mgBase, and the cells in its grids inherit it through
                // TextElement.FontFamily.
                TextElement.SetFontFamily(mgBase, _segoeUiIndices[StringPool.Get(18792)]);

                Loaded += CymevikMusicEditorMain_Loaded;
                _showGridLines = Settings.Default.ShowGridLines;
                AutoTab = Settings.Default.AutoTab;

                menuItem_ShowGridLines.IsChecked = _showGridLines;
                menuItem_AutoTabOnNoteEntry.IsChecked = AutoTab;
                // AutoTab was already set from settings; when false the Checked handler is called
                // by hand so the label shows the off state.
                if (!AutoTab)
                {
                    // No Checked event is raised for false, so the status label is set here.
                    EditAutoTabItem_Checked(menuItem_AutoTabOnNoteEntry, new RoutedEventArgs());
                }
                // Print defaults; loadMusicDocument and NewFileCommand overwrite them.
                menuItem_PrintPortrait.IsChecked = true;
                menuItem_PrintNormalMargin.IsChecked = true;

                // The property must be present and boxed as a bool; the value decides the title
                // text and, later, which tools and menus are removed.
                _viewerMode = (bool)Application.Current.Properties[StringTable.Get(-2074872200)];
                menuItem_ProductName.Header = (_viewerMode ? StringPool.Get(11852) : StringPool.Get(11807)) + StringPool.Get(18823);

                string startupArgument = Application.Current.Properties[StringTable.Get(-2074872176)] as string;
                if (startupArgument != null && string.Equals(startupArgument, StringPool.Get(18836), StringComparison.InvariantCultureIgnoreCase))
                {
                    // The argument must be cleared: the Loaded handler treats any non-empty value
                    // as a file to open, and would otherwise report the StringPool.Get(18836) keyword as a
                    // missing file.
                    Application.Current.Properties[StringTable.Get(-2074872176)] = string.Empty;
                    resetUserSettings();
                }

                // A missing recent-documents setting gives an empty list, and at most
                // _maxRecentDocuments paths are kept.
                _maxRecentDocuments = Settings.Default.MaxRecentDocuments;
                StringCollection recentFileNames = Settings.Default.RecentDocuments ?? new StringCollection();
                _recentDocuments = new List<string>(recentFileNames.Cast<string>().Take(_maxRecentDocuments));
                // Sections come back from the JSON setting and only the first MaxOpenFiles are
                // kept.
                MaxOpenFiles = Settings.Default.MaxRecentSections;
                if (!string.IsNullOrEmpty(Settings.Default.RecentSections))
                {
                    List<MusicSection> sections = JsonHelper.Deserialize<List<MusicSection>>(Settings.Default.RecentSections);
                    openFiles.AddRange(sections.Take(MaxOpenFiles));
                }

                // Ticks only while the open button is held; OnOpenFileTimerTick stops the timer on
                // the first tick.
                _openFileTimer.Tick += OnOpenFileTimerTick;
                _openFileTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);

                // Built once here and never placed in a grid itself.
                _blankSection = createBlankSection();

                // Position and docking are restored before the next line reads the player's dock
                // state.
                loadWindowLayout();

                // The menu item is checked unless the player's dock state equals the pool value
                // compared here.
                menuItem_ShowMediaPlayer.IsChecked = (int)DockingManager.GetState(mediaPlayer) != ConstantPool.ReadInt32(4416);
                menuItem_AutoOctave.IsChecked = true;

                // _shortcutExpansions is a static field with an initialiser, so its folder scan
                // has run before this constructor.
                if (_shortcutExpansions.Count > 0)
                {
                    // Each set name becomes one combo entry; _selectedExpansionIndex keeps 0 when
                    // the remembered name is not found.
                    ItemCollection items = cb_ShortcutTextExpansions.Items;
                    // Sorted by name. The remembered SelectedExpansionSet is matched case-insensitively
                    // to find the index to restore.
                    foreach (string expansionName in _shortcutExpansions.Keys.OrderBy(name => name))
                    {
                        items.Add(new ComboBoxItem { Content = expansionName });

                        if (string.Equals(expansionName, Settings.Default.SelectedExpansionSet, StringComparison.InvariantCultureIgnoreCase))
                        {
                            _selectedExpansionIndex = items.Count - 1;
                        }
                    }
                }
                else
                {
                    // With no sets the combo is disabled and hidden, _selectedExpansions stays
                    // null and no shortcut expansion fires.
                    cb_ShortcutTextExpansions.IsEnabled = false;
                    cb_ShortcutTextExpansions.Visibility = Visibility.Collapsed;
                }

                // The licence loop runs on a worker task and reaches the UI only through
                // Dispatcher.Invoke.
                _validationTask = Task.Factory.StartNew(runLicenseValidation);
            }
            catch (Exception e)
            {
                // Any failure is reported and rethrown, so the window is not created.
                AppLogger.ReportException(new CymevikException(StringPool.Get(18853), e));
                throw;
            }
        }

        /// <summary>
        /// Built once per process by createShortcutExpansions and shared by every window; folders
        /// that fail to load are listed in _badShortcutFiles for the Loaded handler to show.
        /// </summary>
        private static readonly Dictionary<string, ShortcutTextExpansions> _shortcutExpansions = createShortcutExpansions();

        private Grid CurrentFocusedGrid { get { return _currentFocusedGrid; } set { _currentFocusedGrid = value; } }

        internal bool AutoTab { get { return _autoTab; } set { _autoTab = value; } }

        /// <summary>
        /// Opens the font catalog from the pool-named file in the executable's folder; when that
        /// folder cannot be found the path is just the file name.
        /// </summary>
        private static FontCatalog loadSegoeUiIndices()
        {
            string sectionDefinitionsFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;

            return new FontCatalog(new[] { Path.Combine(sectionDefinitionsFolder, StringPool.Get(8574)) });
        }

        /// <summary>
        /// Each subfolder directly under the StringPool.Get(8632) folder that matches StringPool.Get(8663) is one
        /// expansion set, keyed by the folder name. A missing folder gives an empty dictionary.
        /// </summary>
        private static Dictionary<string, ShortcutTextExpansions> createShortcutExpansions()
        {
            // A name that is already a key would make Add throw; that lands in the catch and the
            // folder is listed as failed.
            AppLogger.DebugMasked(StringPool.Get(8585), false);

            Dictionary<string, ShortcutTextExpansions> expansionsByName = new Dictionary<string, ShortcutTextExpansions>();

            string shortcutFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
            shortcutFolder = Path.Combine(shortcutFolder, StringPool.Get(8632));
            if (Directory.Exists(shortcutFolder))
            {
                StringBuilder errorBuilder = new StringBuilder();

                // Only folders directly inside are read. A folder that fails to load is skipped,
                // its path is added to the error text and the exception is logged.
                foreach (string fileName in Directory.EnumerateDirectories(shortcutFolder, StringPool.Get(8663), SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        string expansionName = Path.GetFileName(fileName);
                        expansionsByName.Add(expansionName, ShortcutTextExpansions.LoadFolder(fileName));
                    }
                    catch (Exception e)
                    {
                        errorBuilder.AppendLine(fileName);
                        AppLogger.DebugException(fileName, e);
                    }
                }

                // _badShortcutFiles stays null when every folder loaded, so the Loaded handler
                // shows no warning.
                if (errorBuilder.Length > 0)
                {
                    _badShortcutFiles = errorBuilder.ToString();
                }
            }

            AppLogger.DebugMasked(StringPool.Get(8672), false);

            return expansionsByName;
        }

        /// <summary>
        /// The section used for page breaks: one left-aligned comment (page-break) cell.
        /// </summary>
        private static MusicSection createBlankSection()
        {
            // The section name and the cell text are the same pool string.
            MusicSection section = new MusicSection(StringPool.Get(8717), 1, new[] { 1d });

            // A comment cell with no bold or underline, aligned left.
            MusicCell blankCell = new MusicCell
            {
                CellType = MusicCellType.Comment,
                Text = StringPool.Get(8717),
                Alignment = HorizontalAlignment.Left,
                Bold = false,
                Underline = false
            };

            // The only cell, at row 0 and column 0.
            section.AddCell(blankCell, 0, 0);

            return section;
        }

        /// <summary>
        /// Gives each legend label the focused brush of its cell type, so the legend matches how a
        /// focused cell of that type is drawn.
        /// </summary>
        private void setCellTypeLegendColors()
        {
            lbl_LegendNote.Foreground = SectionGridBuilder.GetFocusedBrush(MusicCellType.Note);
            lbl_LegendComment.Foreground = SectionGridBuilder.GetFocusedBrush(MusicCellType.Comment);
            lbl_LegendLyrics.Foreground = SectionGridBuilder.GetFocusedBrush(MusicCellType.NotationLyrics);
            lbl_LegendText.Foreground = SectionGridBuilder.GetFocusedBrush(MusicCellType.Label);
        }

        /// <summary>
        /// Redraws every cell in grid with selected or unselected brushes; a null grid, as when no
        /// grid had focus yet, is ignored.
        /// </summary>
        private static void setGridSelected(Grid grid, bool isSelected)
        {
            if (grid == null)
            {
                return;
            }

            foreach (MusicCellTextBox cell in grid.Children.OfType<MusicCellTextBox>())
            {
                cell.UpdateBrushes(isSelected);
            }

            grid.InvalidateVisual();
        }

        /// <summary>
        /// Builds the UI grid for a section and places it: right after the focused grid in the
        /// editor when one is focused, otherwise last. Callers must rebuild the cell lists
        /// afterwards, since this does not.
        /// </summary>
        private SplashPanel createBlankGrid(MusicSection section, bool addUndoRecord = true)
        {
            ArgumentGuard.NotNull(section, StringPool.Get(6657));

            // Loading and undo restore pass false so rebuilding a document adds no records; the
            // record is taken before the grid exists, so undo returns to the document without it.
            if (addUndoRecord)
            {
                this.addUndoRecord(_undoRecords);
            }

            SplashPanel grid = null;

            if (!_viewerMode)
            {
                // The editor build wires focus, lost-focus and auto-tab handlers into each cell;
                // the viewer build below gets none of them.
                grid = section.BuildGridWithOptions(new SectionGridBuilder.GridBuildOptions(false, false, musicCell_GotFocus, musicCell_LostFocus, musicCell_AutoTab));
                grid.IsKeyboardFocusWithinChanged += grid_IsKeyboardFocusWithinChanged;

                foreach (MusicCellTextBox cell in grid.Children.OfType<MusicCellTextBox>())
                {
                    // Each cell takes the current auto-octave mode and reports text changes for
                    // undo.
                    cell.SetOverwriting(_autoOctave);
                    cell.AddTextChangedUndoRecord += musicCell_AddUndoRecord;

                    // Lyric cells get shortcut expansion and note cells get auto octave; other
                    // types get neither.
                    MusicCellType cellType = cell.CellType;
                    if (cellType == MusicCellType.NotationLyrics)
                    {
                        cell.AddShortcutExpansionHandler(musicCell_ShortcutTextExpansion);
                    }
                    else if (cellType == MusicCellType.Note)
                    {
                        cell.AddAutoOctaveHandler(new AutoOctaveRoutedEventHandler(musicCell_AutoOctave));
                    }
                }
            }
            else
            {
                grid = section.BuildGrid(false);
            }

            // Borders are only made visible here; with the option off they keep whatever
            // visibility the builder gave them.
            if (_showGridLines)
            {
                foreach (Border border in grid.Children.OfType<Border>())
                {
                    border.Visibility = Visibility.Visible;
                }
            }

            // Each section adds one star-height row at the end. Rows are interchangeable, so
            // appending one also serves an insertion in the middle.
            RowDefinition row = new RowDefinition();
            row.Height = new GridLength(1.0, GridUnitType.Star);
            mgBase.RowDefinitions.Add(row);

            Grid.SetColumn(grid, ConstantPool.ReadInt32(1996));

            // Insertion after the focused grid moves every later grid down one row first. Example:
            // focused grid in row 2 of 5; the grids at indexes 3 and 4 move to rows 4 and 5, and
            // the new grid takes row 3 and list index 3.
            if (!_viewerMode && CurrentFocusedGrid != null)
            {
                int rowIndex = Grid.GetRow(CurrentFocusedGrid);
                int insertIndex = rowIndex + 1;

                for (int index = insertIndex; index < _grids.Count; index++)
                {
                    Grid.SetRow(_grids[index].Grid, ++rowIndex + 1);
                }

                _grids.Insert(insertIndex, new GridElement(grid, section));
                Grid.SetRow(grid, insertIndex);

                // Children follow the same order as _grids, so an index found from a row is valid
                // in both.
                mgBase.Children.Insert(insertIndex, grid);
            }
            else
            {
                // In viewer mode or with no focused grid, the grid goes last, into the row just
                // added.
                _grids.Add(new GridElement(grid, section));
                Grid.SetRow(grid, mgBase.RowDefinitions.Count - 1);
                mgBase.Children.Add(grid);
            }

            // The changed section list affects which commands can run and whether the title shows
            // unsaved changes.
            invalidateCommands();
            updateTitleBar();

            return grid;
        }

        /// <summary>
        /// Rebuilds the flat cell lists and index maps in document order: grids in _grids order,
        /// then each grid's cells in child order. It must run after grids are added, removed or
        /// reordered, because navigation, selection, paste and shifting look cells up here and
        /// treat a missing cell as not found.
        /// </summary>
        private void buildEditableCellCollections()
        {
            _editableCells.Clear();
            _simpleCells.Clear();
            _textCells.Clear();
            _editableCellIndices.Clear();
            _simpleCellIndices.Clear();
            _cellGridIndices.Clear();

            // Each counter starts at 0, so a cell's stored index equals its position in its list.
            int editableCellIndex = 0;
            int simpleCellIndex = 0;
            int textCellIndex = 0;

            foreach (SplashPanel grid in _grids.Select(element => element.Grid))
            {
                foreach (MusicCellTextBox musicCellTextBox in grid.Children.OfType<MusicCellTextBox>())
                {
                    // Other cell types only join _textCells, and only when they are tab stops.
                    if (musicCellTextBox.CellType == MusicCellType.Note)
                    {
                        _editableCells.Add(musicCellTextBox);
                        _editableCellIndices.Add(musicCellTextBox, editableCellIndex++);
                    }
                    else if (musicCellTextBox.CellType == MusicCellType.NotationLyrics)
                    {
                        _simpleCells.Add(musicCellTextBox);
                        _simpleCellIndices.Add(musicCellTextBox, simpleCellIndex++);
                    }

                    // This is not an else branch: a Note or lyric cell that is also a tab stop
                    // appears both in its own list and in _textCells.
                    if (musicCellTextBox.IsTabStop)
                    {
                        _textCells.Add(musicCellTextBox);
                        _cellGridIndices.Add(musicCellTextBox, textCellIndex++);
                    }
                }
            }
        }

        /// <summary>
        /// Drops every grid and cell list and empties mgBase. Undo stacks, path, title and hash are
        /// left as they are for the caller to set.
        /// </summary>
        private void resetMusicDocument()
        {
            // Focus references are cleared so no later handler acts on a grid that is being
            // removed.
            CurrentFocusedGrid = null;
            _lastFocusedCell = null;

            _grids = new List<GridElement>();
            _editableCells = new List<MusicCellTextBox>();
            _simpleCells = new List<MusicCellTextBox>();
            _textCells = new List<MusicCellTextBox>();
            _editableCellIndices = new Dictionary<MusicCellTextBox, int>();
            _simpleCellIndices = new Dictionary<MusicCellTextBox, int>();
            _cellGridIndices = new Dictionary<MusicCellTextBox, int>();

            mgBase.Children.Clear();
            mgBase.RowDefinitions.Clear();

            // The label showing the focused section's name is blanked along with the grids.
            lblIndex.Content = string.Empty;
        }

        /// <summary>
        /// The description falls back from the long title to the file name, then to StringPool.Get(8738).
        /// Font size, orientation and margin come from the current view settings.
        /// </summary>
        private MusicDocument getMusicDocument()
        {
            // Example: a new document with no title and no path is described by the pool fallback
            // text.
            string description = _longTitle;
            if (string.IsNullOrEmpty(description))
            {
                description = !string.IsNullOrEmpty(_lastDocumentPath) ? Path.GetFileName(_lastDocumentPath) : StringPool.Get(8738);
            }

            // Sections are taken in _grids order, which is the row order on screen.
            MusicDocument music = new MusicDocument(description, _grids.Select(element => element.Section).ToList(), _selectedFont);
            // Font size is read from mgBase, where the font commands set it.
            music.FontSize = TextElement.GetFontSize(mgBase);
            music.PrintLandscape = _isLandscape;
            music.PageMargin = _docMargin;

            return music;
        }

        /// <summary>
        /// Tracks which section has focus. When focus enters a different grid the old one is drawn
        /// unselected, the new one selected, and its section name is shown; losing focus changes
        /// nothing, so CurrentFocusedGrid keeps its grid while menus are in use.
        /// </summary>
        private void grid_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                // control is no longer in focus
                return;
            }

            Grid grid = sender as Grid;
            if (grid == null)
            {
                return;
            }

            if (!ReferenceEquals(grid, CurrentFocusedGrid))
            {
                setGridSelected(CurrentFocusedGrid, false);
                setGridSelected(grid, true);

                CurrentFocusedGrid = grid;

                // The row number doubles as the _grids index; the range test skips the label for a
                // row outside the list.
                int index = Grid.GetRow(CurrentFocusedGrid);
                if (index >= 0 && index < _grids.Count)
                {
                    MusicSection section = _grids[index].Section;
                    lblIndex.Content = section.Name;
                }
            }
        }

        /// <summary>
        /// Runs once the window is shown: checks a startup property, removes the tools the current
        /// mode does not use, opens any file given at start-up and starts the update check.
        /// </summary>
        private void CymevikMusicEditorMain_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without the StringPool.Get(8240) property the application shuts down with exit code
                // ConstantPool.ReadInt32(2072).
                if (!(bool)Application.Current.Properties[StringTable.Get(-2074872248)])
                {
                    MessageBox.Show(StringPool.Get(8767), StringPool.Get(9083), MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown(ConstantPool.ReadInt32(2072));
                }

                // The family set on mgBase in the constructor becomes the selected font name.
                FontFamily fontFamily = TextElement.GetFontFamily(mgBase);
                _selectedFont = fontFamily.Source;

                // Viewer mode removes the editing tools, the Edit menu, the file and section
                // entries that change documents and the auto-tab and octave status items.
                if (_viewerMode)
                {
                    stk_EditorTools.IsEnabled = false;
                    stk_EditorTools.Visibility = Visibility.Collapsed;
                    menu_Edit.IsEnabled = false;
                    menu_Edit.Visibility = Visibility.Collapsed;

                    menu_File.Items.RemoveItemsAndRedundantSeparators(new[] { menuItem_NewFile, menuItem_SaveFile, menuItem_SaveAsFile });
                    menu_Section.Items.RemoveItemsAndRedundantSeparators(new[] { menuItem_InsertSection, menuItem_InsertBlankLine, menuItem_DuplicateSection, menuItem_MoveSectionUp, menuItem_MoveSectionDown, menuItem_DeleteSection });
                    statusBar.Items.RemoveItemsAndRedundantSeparators(new[] { lblAutoTabOnOff, lblOctaveOnOff });
                }
                else
                {
                    // The editor loads the blank-line section on a worker task;
                    // InsertBlankLineCommand and OnClosing wait for it.
                    Task.Run(new Action(beginLoadCurrentSection));

                    stk_ViewerTools.IsEnabled = false;
                    stk_ViewerTools.Visibility = Visibility.Collapsed;

                    // Shortcut folders that failed to load are listed together in one warning.
                    if (!string.IsNullOrEmpty(_badShortcutFiles))
                    {
                        MessageBox.Show(this, StringPool.Get(9142) + _badShortcutFiles, StringPool.Get(9263), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }

                updateTitleBar();

                // The same property the constructor clears for the reset keyword; any other
                // non-empty value is a path to open.
                string startupFile = Application.Current.Properties[StringTable.Get(-2074872176)] as string;
                if (!string.IsNullOrEmpty(startupFile))
                {
                    if (!File.Exists(startupFile))
                    {
                        MessageBox.Show(StringPool.Get(9328) + Environment.NewLine + StringPool.Get(9375) + startupFile, StringPool.Get(9412), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        LoadDocument(startupFile);
                    }
                }

                // Command states are refreshed once the mode and any opened document are in place.
                invalidateCommands();
                setCellTypeLegendColors();
                // The update check runs on a worker task, and only its prompt comes back to the UI
                // thread.
                checkForUpdatesInBackground();
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(9441), ex), false, this);
            }
        }

        /// <summary>
        /// Runs on a worker task started by the Loaded handler: it resets the event and reads
        /// EditSectionWindow.BlankLine into _currentSection, reporting any failure.
        /// </summary>
        private static void loadCurrentSection(MainWindow window)
        {
            try
            {
                window._currentSectionLoadedEvent.Reset();
                window._currentSection = CyteTro.Sections.EditSectionWindow.BlankLine;
            }
            catch (Exception e)
            {
                AppLogger.HandleException(new CymevikException(StringPool.Get(9514), e), false);
            }
            finally
            {
                // Set in finally so that waiters in InsertBlankLineCommand and OnClosing are
                // released even when EditSectionWindow.BlankLine throws; _currentSection then keeps its previous value.
                window._currentSectionLoadedEvent.Set();
            }
        }

        /// <summary>
        /// With no grids, or in viewer mode, nothing counts as unsaved. Each call builds the whole
        /// document and hashes it. updateTitleBar calls this, so every title update
        /// costs work in proportion to document size.
        /// </summary>
        private bool hasUnsavedChanges()
        {
            // With no sections nothing counts as unsaved, even for a new document whose hash is
            // null.
            if (_grids.Count == 0 || _viewerMode)
            {
                return false;
            }

            // A null hash counts as unsaved; otherwise the bytes of a fresh hash of the built
            // document are compared with the stored ones.
            return _lastDocument == null || !getMusicDocument().ComputeHash().SequenceEqual(_lastDocument);
        }

        /// <summary>
        /// CanExecute handlers: each sets Handled so the routed query stops at this window.
        /// </summary>
        private void IsEditor(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_viewerMode;
            e.Handled = true;
        }

        private void HasRangeSelection(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsRangeSelected;
            e.Handled = true;
        }

        private void IsEditorWithNoRangeSelection(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_viewerMode && !IsRangeSelected;
            e.Handled = true;
        }

        private void IsEditorSectionSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_viewerMode && CurrentFocusedGrid != null;
            e.Handled = true;
        }

        /// <summary>
        /// Note commands need a range, whatever cell types it holds, or a focused note cell, and
        /// never run in viewer mode.
        /// </summary>
        private void IsNoteCellSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_viewerMode && (IsRangeSelected || (_lastFocusedCell != null && _lastFocusedCell.CellType == MusicCellType.Note));
            e.Handled = true;
        }

        private void IsEditorEditableCellOrRangeSelection(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_viewerMode && IsEditableCellOrSelection;
            e.Handled = true;
        }

        /// <summary>
        /// Paste needs cells that CopyToClipboard put on the clipboard and a range or a focused
        /// cell to take them, as PasteFromClipboard does.
        /// </summary>
        private void IsValidClipboard(object sender, CanExecuteRoutedEventArgs e)
        {
            // The clipboard format is only checked for presence here; its contents are decoded and
            // matched when pasting.
            e.CanExecute = !_viewerMode && (IsRangeSelected || _lastFocusedCell != null) && Clipboard.ContainsData(StringPool.Get(2181));
            e.Handled = true;
        }

        /// <summary>
        /// Refreshes which commands can run, after focus or the sections change.
        /// </summary>
        private void invalidateCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Undo and redo are offered whenever their stack holds a record.
        /// </summary>
        private void HasUndoInformation(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _undoRecords.Count > 0;
            e.Handled = true;
        }

        private void HasRedoInformation(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _redoRecords.Count > 0;
            e.Handled = true;
        }

        /// <summary>
        /// Decides whether a shift applies to the focused cell: never with a range or without a
        /// focused cell, never for comment cells, and for a lyric cell only when the cell directly
        /// above it in its section is a note cell. Every other type returns true.
        /// </summary>
        internal bool canShiftNoteCell()
        {
            if (_lastFocusedCell == null || IsRangeSelected)
            {
                return false;
            }

            MusicCellTextBox cell = _lastFocusedCell;

            switch (cell.CellType)
            {
                case MusicCellType.Comment:
                    return false;
                case MusicCellType.NotationLyrics:
                    int rowIndex = Grid.GetRow(cell);
                    // A lyric in the section's first row has no row above, so it is refused before
                    // the lookup.
                    if (rowIndex == 0)
                    {
                        return false;
                    }

                    // The focused grid's row gives the section, and the cell's row and column
                    // index into that section.
                    int gridIndex = Grid.GetRow(_currentFocusedGrid);
                    int columnIndex = Grid.GetColumn(cell);

                    // the lyric belongs to the note cell in the row above it
                    return _grids[gridIndex].Section[rowIndex - 1, columnIndex].CellType == MusicCellType.Note;
            }

            return true;
        }

        /// <summary>
        /// True only for a non-null, non-empty list; a range whose span held no note or lyric cells
        /// counts as no range.
        /// </summary>
        internal bool IsRangeSelected
        {
            get
            {
                if (_selectedCells != null)
                {
                    return _selectedCells.Count > 0;
                }

                return false;
            }
        }

        /// <summary>
        /// True for any range, or for a focused cell that is neither a comment nor a label.
        /// </summary>
        private bool IsEditableCellOrSelection
        {
            get
            {
                if (!IsRangeSelected)
                {
                    if (_lastFocusedCell != null && _lastFocusedCell.CellType != MusicCellType.Comment)
                    {
                        return _lastFocusedCell.CellType != MusicCellType.Label;
                    }

                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Swaps the grid at index with its neighbour; moving up at the top or down at the bottom
        /// does nothing. Example: index 2 moving up swaps list entries 2 and 1, puts the focused
        /// grid in row 1 and the other in row 2, then moves child 2 to position 1.
        /// </summary>
        private void moveGrid(int index, bool up)
        {
            if (!up && index < _grids.Count - 1 || up && index > 0)
            {
                addUndoRecord(_undoRecords);

                // indexToMove is the neighbour's index, where the moved grid ends up.
                int indexToMove = index + (up ? -1 : 1);

                GridElement gridElement1 = _grids[index];
                GridElement gridElement2 = _grids[indexToMove];

                _grids[index] = gridElement2;
                _grids[indexToMove] = gridElement1;

                // The grid at index is taken to be CurrentFocusedGrid; both shown callers pass its
                // row as index.
                Grid.SetRow(CurrentFocusedGrid, indexToMove);
                Grid.SetRow(gridElement2.Grid, index);

                // Removing the child at index and inserting it at the neighbour's position swaps
                // the two children, so Children stays in _grids order.
                mgBase.Children.RemoveAt(index);
                mgBase.Children.Insert(indexToMove, gridElement1.Grid);

                // Cell order follows grid order, so the lists are rebuilt after the swap.
                buildEditableCellCollections();

                CurrentFocusedGrid.BringIntoView();
            }
        }

        /// <summary>
        /// Records the focused cell and copies its formatting to the toolbar: type label, bold and
        /// underline toggles, colour and justification.
        /// </summary>
        private void musicCell_GotFocus(object sender, RoutedEventArgs e)
        {
            MusicCellTextBox cell = sender as MusicCellTextBox;
            // Set before the null test, so a sender that is not a cell clears the last focused
            // cell.
            _lastFocusedCell = cell;
            if (cell == null)
            {
                return;
            }

            // Cleared again by musicCell_LostFocus.
            lblCellType.Content = cell.CellType.ToString();

            MusicCell musicCell = cell.Cell;
            if (musicCell == null)
            {
                return;
            }

            boldButton.IsChecked = musicCell.Bold;
            underlineButton.IsChecked = musicCell.Underline;
            doubleUnderlineButton.IsChecked = musicCell.DoubleUnderline;

            fontColorPicker.ShowColor(BrushFactory.CreateFrozen(musicCell.FontColor));
            justificationPicker.ApplyJustification(musicCell.Alignment);

            invalidateCommands();
        }

        private void musicCell_LostFocus(object sender, RoutedEventArgs e)
        {
            lblCellType.Content = string.Empty;
        }

        /// <param name="backwards">Set to <c>true</c> to look for the previous cell</param>
        private MusicCellTextBox findAdjacentCell(List<MusicCellTextBox> cells, Dictionary<MusicCellTextBox, int> cellIndices, bool backwards)
        {
            // Returns the cell one step from _lastFocusedCell in the given list, or null when that
            // cell is not in the map or the step leaves the list. Example: index 0 going backwards
            // gives -1, so null.
            int cellIndex;
            if (cellIndices.TryGetValue(_lastFocusedCell, out cellIndex))
            {
                cellIndex += backwards ? -1 : 1;
            }
            else
            {
                cellIndex = -1;
            }

            if (cellIndex < 0 || cellIndex >= cells.Count)
            {
                return null;
            }

            return cells[cellIndex];
        }

        /// <summary>
        /// Called when auto-tab runs past the last cell of its kind.
        /// </summary>
        private MusicCellTextBox findCellInNewSection(MusicCellType cellType)
        {
            // A copy of the last section is added only when it repeats automatically and holds a
            // cell of the type. The cell lists are rebuilt before returning so the new cells can be
            // navigated. Returns null when nothing is added. _grids must not be empty.
            GridElement lastGridElement = _grids[_grids.Count - 1];
            if (lastGridElement.Section.AutoRepeat)
            {
                if (lastGridElement.Section.ContainsMusicCellOfType(cellType))
                {
                    MusicCellTextBox musicCellTextBox = createBlankGrid(new MusicSection(lastGridElement.Section), true)
                        .Children.OfType<MusicCellTextBox>()
                        .FirstOrDefault(cell => cell.CellType == cellType);

                    buildEditableCellCollections();

                    return musicCellTextBox;
                }
            }

            return null;
        }

        /// <summary>
        /// Like findCellInNewSection but without a type test: when the last section repeats
        /// automatically, a copy is appended with an undo record and its first cell of any type is
        /// returned; otherwise null. _grids must not be empty.
        /// </summary>
        private MusicCellTextBox getFirstSelectableCell()
        {
            GridElement lastGridElement = _grids[_grids.Count - 1];
            if (lastGridElement.Section.AutoRepeat)
            {
                MusicCellTextBox musicCellTextBox = createBlankGrid(new MusicSection(lastGridElement.Section), true)
                    .Children.OfType<MusicCellTextBox>()
                    .FirstOrDefault();

                buildEditableCellCollections();

                return musicCellTextBox;
            }

            return null;
        }

        /// <summary>
        /// Moves focus to the cell after cell in the given list; past the end of the list it may
        /// append a repeating section through findCellInNewSection. A cell missing from cellIndices
        /// does nothing.
        /// </summary>
        private static void moveToNextCell(MainWindow window, MusicCellTextBox cell, Dictionary<MusicCellTextBox, int> cellIndices, List<MusicCellTextBox> cells)
        {
            ArgumentGuard.NotNull(cell, StringPool.Get(9660));

            MusicCellType musicCellType = cell.CellType;
            MusicCellTextBox nextCell = null;

            int cellIndex;
            if (cellIndices.TryGetValue(cell, out cellIndex))
            {
                cellIndex += 1;
                if (cellIndex < cells.Count)
                {
                    nextCell = cells[cellIndex];
                }
                else
                {
                    nextCell = window.findCellInNewSection(musicCellType);
                }
            }

            if (nextCell != null)
            {
                // Scrolling the parent grid into view shows the whole section, falling back to the
                // cell itself.
                nextCell.Focus();
                ((nextCell.Parent as FrameworkElement) ?? nextCell).BringIntoView();
            }
        }

        /// <summary>
        /// Raised by cells when auto-tab is due; only note cells move on, and only while AutoTab is
        /// on. Handled stays false so the event keeps routing.
        /// </summary>
        private void musicCell_AutoTab(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = false;

                MusicCellTextBox cell = sender as MusicCellTextBox;
                if (cell != null && AutoTab && cell.CellType == MusicCellType.Note)
                {
                    moveToNextCell(this, cell, _editableCellIndices, _editableCells);
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(9683), ex), false, this);
            }
        }

        /// <summary>
        /// Replaces the selection with the typed text plus the octave marker in force at this
        /// position, as worked out below.
        /// </summary>
        private void musicCell_AutoOctave(object sender, TextRoutedEventArgs e)
        {
            try
            {
                e.Handled = false;
                MusicCellTextBox cell = sender as MusicCellTextBox;
                if (cell == null)
                {
                    return;
                }

                // Each character of the pool string counts as a marker.
                char[] octaveMarkers = StringPool.Get(9756).ToCharArray();
                string octaveMarkerString = null;

                // The search for an octave marker stops at the caret when the cell has keyboard focus, and
                // otherwise covers the whole text; the last marker found wins. If there is none,
                // earlier Note cells are searched backwards and the nearest one holding a marker
                // supplies it.
                string textBeforeCaret = cell.IsKeyboardFocused ? cell.Text.Substring(0, cell.SelectionStart) : cell.Text;
                int currentOctaveMarkerPosition = textBeforeCaret.LastIndexOfAny(octaveMarkers);
                if (currentOctaveMarkerPosition != -1)
                {
                    // Taking the first character from the marker position yields the marker
                    // itself. Example: a marker at position 3 gives the single character at
                    // position 3.
                    octaveMarkerString = cell.Text.Substring(currentOctaveMarkerPosition).Substring(0, 1);
                }
                else
                {
                    int cellIndex;
                    if (_editableCellIndices.TryGetValue(cell, out cellIndex))
                    {
                        for (int previousIndex = cellIndex - 1; previousIndex >= 0; previousIndex--)
                        {
                            // _editableCells holds note cells across every section, so the search
                            // reaches into earlier sections too.
                            string noteString = _editableCells[previousIndex].Text;
                            currentOctaveMarkerPosition = noteString.LastIndexOfAny(octaveMarkers);
                            if (currentOctaveMarkerPosition != -1)
                            {
                                octaveMarkerString = noteString.Substring(currentOctaveMarkerPosition).Substring(0, 1);
                                break;
                            }
                        }
                    }
                }

                // With no marker anywhere octaveMarkerString stays null. String concatenation
                // treats null as empty, so the result is the typed text alone.
                cell.ReplaceSelection(e.GetText() + octaveMarkerString, false);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(9883), ex), false, this);
            }
        }

        /// <summary>
        /// Looks up the typed text in the active expansion set; nothing happens when no set is
        /// active or the text is not a key.
        /// </summary>
        private void musicCell_ShortcutTextExpansion(object sender, TextRoutedEventArgs e)
        {
            try
            {
                e.Handled = false;

                MusicCellTextBox sourceTextBox = sender as MusicCellTextBox;
                if (sourceTextBox == null)
                {
                    return;
                }

                ExpansionPair[] expansions;
                if (_selectedExpansions != null && _selectedExpansions.TryGetValue(e.GetText(), out expansions))
                {
                    if (expansions.Length == 1)
                    {
                        // A single expansion is applied at once: its value is split on the
                        // ConstantPool.ReadInt32(2488) character and each part fills one lyric cell. With several
                        // choices a menu opens, and the menu's Closed handler applies the pick.
                        UpdateSimpleCells(sourceTextBox, expansions[0].ExpansionText.Split((char)ConstantPool.ReadInt32(2488)));
                    }
                    else
                    {
                        TextExpansionMenu expansionMenu = new TextExpansionMenu(expansions);
                        expansionMenu.PlacementTarget = sender as UIElement;
                        expansionMenu.Placement = PlacementMode.Bottom;
                        // The handler captures sourceTextBox, so the pick goes to the cell that
                        // raised the event even if focus has moved.
                        expansionMenu.Closed += new RoutedEventHandler((menuSender, args) =>
                        {
                            if (expansionMenu.Expansion != null)
                            {
                                UpdateSimpleCells(sourceTextBox, expansionMenu.Expansion);
                                return;
                            }

                            // With no expansion chosen, any key text the menu gathered replaces
                            // the span selected by two pool values.
                            if (!string.IsNullOrEmpty(expansionMenu.KeyText))
                            {
                                sourceTextBox.Select(ConstantPool.ReadInt32(4492), ConstantPool.ReadInt32(4496));
                                sourceTextBox.ReplaceSelection(expansionMenu.KeyText, false);
                            }
                        });
                        expansionMenu.IsOpen = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(9956), ex), false, this);
            }
        }

        /// <summary>
        /// Pushes a snapshot of every section and this cell's caret onto the undo stack, which also
        /// empties the redo stack.
        /// </summary>
        private void musicCell_AddUndoRecord(object sender, StringPairEventArgs e)
        {
            try
            {
                e.Handled = false;
                addUndoRecord(_undoRecords, e.PrimaryText(), sender as MusicCellTextBox);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(10029), ex), false, this);
            }
        }

        /// <summary>
        /// Opens a file; with no path the user picks one. When this window already has a path or
        /// unsaved changes the file opens in a new process, otherwise it loads here.
        /// </summary>
        internal void LoadDocument(string requestedLoadPath)
        {
            try
            {
                if (string.IsNullOrEmpty(requestedLoadPath))
                {
                    OpenFileDialog documentToLoad = new OpenFileDialog();
                    documentToLoad.Filter = StringPool.Get(10102);
                    documentToLoad.CheckFileExists = true;
                    documentToLoad.Multiselect = false;
                    bool? isDialogValid = documentToLoad.ShowDialog(this);
                    if (!isDialogValid.GetValueOrDefault())
                    {
                        return;
                    }

                    requestedLoadPath = documentToLoad.FileName;
                }

                // Example: a fresh window with no sections has no path and nothing unsaved, so the
                // file loads into it.
                if (!string.IsNullOrWhiteSpace(_lastDocumentPath) || hasUnsavedChanges())
                {
                    if (!File.Exists(requestedLoadPath))
                    {
                        MessageBox.Show(StringPool.Get(10213) + requestedLoadPath, StringPool.Get(9412), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // another document is open, so the file is opened in a new instance
                    Process.Start(Path.GetFullPath(Process.GetCurrentProcess().MainModule.FileName), StringPool.Get(10294) + requestedLoadPath);
                }
                else
                {
                    loadMusicDocument(requestedLoadPath);
                }
            }
            catch (Exception e)
            {
                // Failures are wrapped and rethrown, so each caller's catch reports them.
                throw new CymevikException(StringPool.Get(10305), e);
            }
        }

        // loads the specified file path as the current document.
        private void loadMusicDocument(string filePath)
        {
            TransparentOverlay busyIndicator = null;

            try
            {
                if (filePath == null)
                {
                    throw new ArgumentNullException(StringPool.Get(10378));
                }

                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException(filePath);
                }

                // The overlay is disposed in finally whatever happens.
                busyIndicator = new TransparentOverlay();

                // The file is read before the current grids are cleared, so a file that cannot be
                // read leaves the current document as it was. Errors from here on are shown by
                // the catch below and are not passed on to LoadDocument.
                MusicDocument musicDocument = HashedFileStore.LoadFromFile<MusicDocument>(filePath);

                resetMusicDocument();

                // Font size and orientation come from the file, and the orientation menu items are
                // set to match.
                TextElement.SetFontSize(mgBase, musicDocument.FontSize);
                _isLandscape = musicDocument.PrintLandscape;
                menuItem_PrintLandscape.IsChecked = _isLandscape;
                menuItem_PrintPortrait.IsChecked = !_isLandscape;

                // A document carrying the ConstantPool.ReadDouble(2532) margin has it replaced by ConstantPool.ReadDouble(2540)
                // before snapping.
                if (musicDocument.PageMargin == ConstantPool.ReadDouble(2532))
                {
                    musicDocument.PageMargin = ConstantPool.ReadDouble(2540);
                }

                // The margin snaps to the nearer of two reference values and _docMargin takes the
                // matching menu value. On an exact tie the test is false, so the normal margin
                // wins.
                bool isSmallMargin = Math.Abs(musicDocument.PageMargin - ConstantPool.ReadDouble(2548)) < Math.Abs(musicDocument.PageMargin - ConstantPool.ReadDouble(2556));
                _docMargin = isSmallMargin ? ConstantPool.ReadDouble(2572) : ConstantPool.ReadDouble(2564);
                menuItem_PrintSmallMargin.IsChecked = isSmallMargin;
                menuItem_PrintNormalMargin.IsChecked = !isSmallMargin;

                foreach (MusicSection section in musicDocument.Sections)
                {
                    // No undo records are made; with no focused grid after the reset, each grid
                    // goes last, so file order is kept.
                    createBlankGrid(section, false);
                }

                buildEditableCellCollections();

                // The loaded document's hash becomes the saved state that hasUnsavedChanges
                // compares against.
                _lastDocument = musicDocument.ComputeHash();
                _lastDocumentPath = filePath;
                _longTitle = musicDocument.Title;

                updateTitleBar();

                if (_grids.Count > 0)
                {
                    // Focus goes to the first cell of the first section.
                    _grids[0].Grid.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                }

                // Only a load that gets this far reaches the recent list.
                addRecentDocument(filePath);
            }
            catch (Exception ex)
            {
                AppLogger.HandleException(ex, false);
            }
            finally
            {
                if (busyIndicator != null)
                {
                    busyIndicator.Dispose();
                }
            }
        }

        /// <summary>
        /// Pushes the document as it stands, with the given cell's caret, onto records. A new edit
        /// recorded for undo ends what could be redone.
        /// </summary>
        private void addUndoRecord(FixedSizeStack<UndoRecord> records, string oldText = null, MusicCellTextBox cell = null)
        {
            // Each record serialises every section, so a push costs in proportion to the document
            // size.
            records.Push(getUndoRecord(cell));
            // Only pushes onto the undo stack clear redo. Undo and redo push onto each other's
            // stacks directly and skip this method, so they leave the other stack intact.
            if (records == _undoRecords)
            {
                _redoRecords.Clear();
            }

            updateTitleBar();
        }

        /// <summary>
        /// Builds a record of all sections plus the cell's position in _textCells, or -1 when there
        /// is no cell or the cell is not a tab stop.
        /// </summary>
        private UndoRecord getUndoRecord(MusicCellTextBox cell)
        {
            int cellIndex;
            if (cell == null || !_cellGridIndices.TryGetValue(cell, out cellIndex))
            {
                cellIndex = -1;
            }

            return new UndoRecord(_grids.Select(element => element.Section).ToArray(), cell, cellIndex);
        }

        /// <summary>
        /// Replaces the whole document with the record's sections, rebuilt without new undo
        /// records, then refocuses the recorded cell by its position in the rebuilt _textCells and
        /// restores its caret.
        /// </summary>
        private void restoreUndoRecord(UndoRecord record)
        {
            // The grids are rebuilt, so a selected range would hold removed cells.
            if (_selectedCells != null)
            {
                clearAllSelectedCells();
            }

            resetMusicDocument();

            MusicSection[] sections = record.Sections;
            for (int index = 0; index < sections.Length; index++)
            {
                createBlankGrid(sections[index], false);
            }

            buildEditableCellCollections();
            updateTitleBar();

            if (record.CellIndex != -1)
            {
                // The caret is set after Focus, on the cell at the recorded position.
                MusicCellTextBox cell = _textCells[record.CellIndex];
                cell.Focus();
                cell.SelectionStart = record.SelectionStart;
                cell.SelectionLength = record.SelectionLength;
            }
        }

        private void addRecentDocument(string filePath)
        {
            try
            {
                // Moves the path to the front, dropping a case-insensitive duplicate, trims to
                // _maxRecentDocuments and saves settings. Example: with cap 3, adding b to [a, b,
                // c] gives [b, a, c], and adding d gives [d, a, b].
                int index = _recentDocuments.FindIndex(name => string.Equals(name, filePath, StringComparison.InvariantCultureIgnoreCase));
                if (index != -1)
                {
                    _recentDocuments.RemoveAt(index);
                }

                _recentDocuments.Insert(0, filePath);

                // RemoveRange drops all the excess at once, so the loop body runs at most once.
                while (_recentDocuments.Count > _maxRecentDocuments)
                {
                    _recentDocuments.RemoveRange(_maxRecentDocuments, _recentDocuments.Count - _maxRecentDocuments);
                }

                saveRecentDocuments();
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(10468), ex);
            }
        }

        /// <summary>
        /// Removes the first case-insensitive match, if any, and saves settings.
        /// </summary>
        private void removeRecentDocument(string filePath)
        {
            try
            {
                int index = _recentDocuments.FindIndex(name => string.Equals(name, filePath, StringComparison.InvariantCultureIgnoreCase));
                if (index != -1)
                {
                    _recentDocuments.RemoveAt(index);
                }

                saveRecentDocuments();
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(10541), ex);
            }
        }

        /// <summary>
        /// Copies the list into settings; with saveSettings false the write is left to a later
        /// Settings.Default.Save, as OnClosing does.
        /// </summary>
        private void saveRecentDocuments(bool saveSettings = true)
        {
            try
            {
                StringCollection recentFileNames = new StringCollection();
                recentFileNames.AddRange(_recentDocuments.ToArray());
                Settings.Default.RecentDocuments = recentFileNames;

                if (saveSettings)
                {
                    Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(10614), ex);
            }
        }

        /// <summary>
        /// Same move-to-front and trim as addRecentDocument, with sections matched
        /// case-insensitively on the name and capped at MaxOpenFiles.
        /// </summary>
        private void addRecentSection(MusicSection section)
        {
            try
            {
                int index = openFiles.FindIndex(item => string.Equals(item.Name, section.Name, StringComparison.InvariantCultureIgnoreCase));
                if (index != -1)
                {
                    openFiles.RemoveAt(index);
                }

                // The object passed in is stored; InsertNewSectionCommand passes a clone.
                openFiles.Insert(0, section);

                while (openFiles.Count > MaxOpenFiles)
                {
                    openFiles.RemoveRange(MaxOpenFiles, openFiles.Count - MaxOpenFiles);
                }

                saveRecentSections();
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(10687), ex);
            }
        }

        /// <summary>
        /// Writes at most Settings.Default.MaxRecentSections sections as JSON, reading the setting
        /// again rather than using MaxOpenFiles.
        /// </summary>
        internal void saveRecentSections(bool saveSettings = true)
        {
            List<MusicSection> sections = openFiles.Take(Settings.Default.MaxRecentSections).ToList();
            Settings.Default.RecentSections = JsonHelper.Serialize(sections, false);

            if (saveSettings)
            {
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Lays out the current document with the mgBase font family, the default printer's page
        /// size and the current margin, then shows the pages in a preview window sized like this
        /// one.
        /// </summary>
        private void printPreview()
        {
            try
            {
                MusicDocumentPaginator printParameters = new MusicDocumentPaginator(getMusicDocument(), TextElement.GetFontFamily(mgBase), getPrintableSize(), _docMargin);
                string title = string.IsNullOrEmpty(_longTitle) ? string.Empty : _longTitle;
                DocumentPreviewWindow previewWindow = new DocumentPreviewWindow(title, ActualHeight, ActualWidth, this);
                previewWindow.ShowPaginator(printParameters);
            }
            catch (Exception e)
            {
                throw new CymevikException(StringPool.Get(10876), e);
            }
        }

        /// <summary>
        /// Returns true when the caller may go on: Yes saves and returns whether the save finished,
        /// No returns true, and any other answer returns false. allowCancel false offers only Yes
        /// and No.
        /// </summary>
        private bool askToSaveChanges(bool showDialog = false, bool allowCancel = true)
        {
            try
            {
                MessageBoxButton messageBoxButton = allowCancel ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo;
                MessageBoxResult messageBoxResult = MessageBox.Show(this, StringPool.Get(10949), StringPool.Get(11056), messageBoxButton, MessageBoxImage.Warning, MessageBoxResult.Yes);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    return SaveDocument(showDialog);
                }

                return messageBoxResult == MessageBoxResult.No;
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(11087), ex);
            }
        }

        /// <summary>
        /// Both confirmations default to No, so pressing Enter on the box deletes or clears
        /// nothing.
        /// </summary>
        private bool confirmDeleteSection()
        {
            try
            {
                return MessageBox.Show(this, StringPool.Get(11160), StringPool.Get(11265), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(11296), ex);
            }
        }

        private bool confirmClearCells()
        {
            try
            {
                return MessageBox.Show(this, StringPool.Get(11369), StringPool.Get(11490), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(11515), ex);
            }
        }

        /// <param name="showDialog">If true show Dialog</param>
        private bool SaveDocument(bool showDialog)
        {
            // Returns false only when the user cancels the dialog; write errors come out as
            // exceptions. The dialog appears on request or when there is no path yet, and the
            // chosen path is remembered and added to the recent list before writing.
            try
            {
                if (showDialog || string.IsNullOrWhiteSpace(_lastDocumentPath))
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.AddExtension = true;
                    saveFileDialog.Filter = StringPool.Get(10102);
                    saveFileDialog.FilterIndex = 1;
                    saveFileDialog.OverwritePrompt = true;
                    saveFileDialog.CheckPathExists = true;
                    saveFileDialog.FileName = _lastDocumentPath ?? string.Empty;

                    bool? status = saveFileDialog.ShowDialog(this);
                    if (!status.GetValueOrDefault())
                    {
                        return false;
                    }

                    _lastDocumentPath = saveFileDialog.FileName;
                    addRecentDocument(_lastDocumentPath);
                }

                SaveDocumentToFile(_lastDocumentPath);

                // The undo depth at save time is kept in _savedUndoCount.
                _savedUndoCount = _undoRecords.Count;

                updateTitleBar();

                return true;
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(11588), ex);
            }
        }

        /// <param name="filePath">Path of the file to save</param>
        private void SaveDocumentToFile(string filePath)
        {
            // Shows the wait cursor during the write and restores it in finally. The stored hash
            // comes from the same document object that is written.
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                MusicDocument music = getMusicDocument();
                byte[] savedDocument = music.ComputeHash();

                music.SaveToFile(filePath);
                // Taken as saved only once the file is written.
                _lastDocument = savedDocument;
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(11661), ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Sets every border in every grid to one visibility; grids made later follow
        /// _showGridLines in createBlankGrid.
        /// </summary>
        private void showGridLines(bool show)
        {
            try
            {
                Visibility visibility = show ? Visibility.Visible : Visibility.Collapsed;

                foreach (SplashPanel grid in _grids.Select(element => element.Grid))
                {
                    foreach (Border border in grid.Children.OfType<Border>())
                    {
                        border.Visibility = visibility;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(11734), ex);
            }
        }

        /// <summary>
        /// The title is the mode's product name, then StringPool.Get(673) and the file name when a path is
        /// known, then StringPool.Get(11897) while there are unsaved changes.
        /// </summary>
        private void updateTitleBar()
        {
            string applicationTitle = _viewerMode ? StringPool.Get(11852) : StringPool.Get(11807);

            if (!string.IsNullOrWhiteSpace(_lastDocumentPath))
            {
                string fileName = Path.GetFileName(_lastDocumentPath);
                applicationTitle = applicationTitle + StringPool.Get(673) + fileName;
            }

            if (hasUnsavedChanges())
            {
                applicationTitle += StringPool.Get(11897);
            }

            Title = applicationTitle;
        }

        /// <summary>
        /// Resets every setting to its default; the constructor calls this before it reads any
        /// setting.
        /// </summary>
        private static void resetUserSettings()
        {
            Settings.Default.Reset();
        }

        /// <summary>
        /// Stores position and size as JSON and the docking layout as text in settings without
        /// saving them; OnClosing saves afterwards.
        /// </summary>
        private void saveWindowLayout()
        {
            try
            {
                WindowPositionSettings windowPosition = new WindowPositionSettings(this.Top, this.Left, this.Height, this.Width, this.WindowState);
                Settings.Default.WindowPosition = JsonHelper.Serialize(windowPosition, false);

                using (StringWriter writer = new StringWriter())
                {
                    dockingManager.SaveDockState(writer);
                    writer.Flush();
                    Settings.Default.DockingLayout = writer.ToString();
                }
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(11902), ex);
            }
        }

        /// <summary>
        /// Prefers the JSON position; when it is missing, one is built from the separate Top, Left,
        /// Height, Width and WindowState settings. A docking layout is loaded only when one was
        /// saved.
        /// </summary>
        private void loadWindowLayout()
        {
            try
            {
                WindowPositionSettings windowPosition = string.IsNullOrWhiteSpace(Settings.Default.WindowPosition)
                          ? new WindowPositionSettings(Settings.Default.Top, Settings.Default.Left, Settings.Default.Height, Settings.Default.Width, Settings.Default.WindowState)
                          : JsonHelper.Deserialize<WindowPositionSettings>(Settings.Default.WindowPosition);
                windowPosition.RestoreWindowSettings(this);

                if (!string.IsNullOrEmpty(Settings.Default.DockingLayout))
                {
                    using (StringReader reader = new StringReader(Settings.Default.DockingLayout))
                    {
                        dockingManager.LoadDockState(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(11975), ex);
            }
        }

        private void checkForUpdatesInBackground()
        {
            Task.Factory.StartNew(checkForUpdates);
        }

        /// <summary>
        /// Focuses the first cell of a grid by focus traversal, falls back to focusing its first
        /// cell when traversal fails, and scrolls the grid into view. _lastFocusedCell then changes
        /// through musicCell_GotFocus when focus lands on a cell.
        /// </summary>
        private void setLastFocusedCell(SplashPanel grid)
        {
            if (!grid.MoveFocus(new TraversalRequest(FocusNavigationDirection.First)))
            {
                MusicCellTextBox firstCell = grid.Children.OfType<MusicCellTextBox>().FirstOrDefault();
                if (firstCell != null)
                {
                    firstCell.Focus();
                }
            }

            grid.BringIntoView();
        }

        /// <summary>
        /// Extends a range from an anchor to cell, both as positions in _textCells. The anchor is
        /// _lastFocusedCell for a new range and _selectionStart for an existing one; the old range
        /// is unhighlighted and rebuilt from scratch.
        /// </summary>
        private void extendSelectionTo(MusicCellTextBox cell)
        {
            int anchorIndex;
            if (!_cellGridIndices.TryGetValue(_lastFocusedCell, out anchorIndex))
            {
                return;
            }

            int targetIndex;
            if (!_cellGridIndices.TryGetValue(cell, out targetIndex))
            {
                return;
            }

            // The moving-end mark leaves the old end cell.
            if (_selectionEnd != -1 && _selectionEnd != targetIndex)
            {
                _textCells[_selectionEnd].SelectedEnd = false;
            }

            _selectionEnd = targetIndex;

            if (_selectedCells != null)
            {
                if (_selectionStart != -1 && anchorIndex != _selectionStart)
                {
                    anchorIndex = _selectionStart;
                }

                foreach (MusicCellTextBox selectedCell in _selectedCells)
                {
                    selectedCell.DeactivateHighlight();
                }
            }
            else
            {
                _selectionStart = anchorIndex;
            }

            // Example: anchor at 5 and target at 2 give first index 2 and count 4, covering
            // positions 2 to 5; of those only note and lyric cells are selected.
            int firstIndex = Math.Min(targetIndex, anchorIndex);
            int count = Math.Abs(targetIndex - anchorIndex) + 1;
            _selectedCells = new List<MusicCellTextBox>(count);

            foreach (MusicCellTextBox selectableCell in _textCells.Skip(firstIndex).Take(count).Where(item => item.CellType == MusicCellType.Note || item.CellType == MusicCellType.NotationLyrics))
            {
                selectableCell.ActivateHighlight();
                _selectedCells.Add(selectableCell);
            }

            cell.SelectedEnd = true;

            // Focus moves off the cells to lbl_FocusTarget at background priority, after the
            // current input is handled. _lastFocusedCell keeps the anchor, since the label has no
            // cell focus handler.
            Dispatcher.BeginInvoke(new Action(() =>
                                              {
                                                  lbl_FocusTarget.Focus();
                                                  cell.BringIntoView();
                                              }),
                                   DispatcherPriority.Background);
        }

        private MusicCellTextBox findNextTextCell(FocusNavigationDirection direction)
        {
            MusicCellTextBox nextCell = null;
            // Starts from the range's moving end when there is one, else from the focused cell.
            MusicCellTextBox currentCell = _selectionEnd != -1 ? _textCells[_selectionEnd] : _lastFocusedCell;

            if (currentCell != null)
            {
                switch (direction)
                {
                    case FocusNavigationDirection.Up:
                    case FocusNavigationDirection.Down:
                        // Up and Down ask WPF to predict the element in that direction; anything
                        // that is not a MusicCellTextBox gives null.
                        nextCell = currentCell.PredictFocus(direction) as MusicCellTextBox;
                        break;

                    case FocusNavigationDirection.Left:
                    case FocusNavigationDirection.Right:
                        int cellIndex;
                        if (_cellGridIndices.TryGetValue(currentCell, out cellIndex))
                        {
                            int step = direction == FocusNavigationDirection.Left ? -1 : 1;
                            cellIndex += step;
                            // Left and Right walk _textCells in document order and skip cells for
                            // which are read-only; null is returned past either end.
                            while (cellIndex >= 0 && cellIndex < _textCells.Count)
                            {
                                MusicCellTextBox candidate = _textCells[cellIndex];
                                if (!candidate.IsReadOnly)
                                {
                                    nextCell = candidate;
                                    break;
                                }

                                cellIndex += step;
                            }
                        }

                        break;
                }
            }

            return nextCell;
        }

        private static Version getAvailableVersion()
        {
            try
            {
                AppLogger.DebugMasked(StringPool.Get(12048), false);

                XmlDocument versionDocument = new XmlDocument();
                // With a null resolver, no external resources are fetched while the XML is parsed.
                versionDocument.XmlResolver = null;

                // The data is two halves. Each byte of the second half is XORed with the byte at
                // the same position in the first half, and the result is decoded as UTF-8.
                // Example: 8 bytes give 4 bytes of text: byte 4 with byte 0, through byte 7 with
                // byte 3.
                byte[] data = Convert.FromBase64String(Settings.Default.AvailableVersion);

                // the second half of the data is masked with the first half
                string versionXml = Encoding.UTF8.GetString(data.Skip(data.Length / 2).Select((value, index) => (byte)(value ^ data[index])).ToArray());
                versionDocument.LoadXml(versionXml);

                // A missing node makes the InnerText call throw, which the catch below turns into
                // an empty Version.
                return new Version(versionDocument.SelectSingleNode(StringPool.Get(12099)).InnerText);
            }
            catch (Exception ex)
            {
                CymevikException wrapped = new CymevikException(StringPool.Get(12128), ex);
                AppLogger.DebugException(StringPool.Get(12201), wrapped);
            }

            // Any failure is logged and an empty Version is returned instead, so checkForUpdates always has
            // a Version to compare.
            return new Version();
        }

        internal static void initDragEventHandler(DragEventArgs e)
        {
            // Drops that droppedFilePath would refuse get no drop effect; Handled is set only for
            // an accepted file.
            if (string.IsNullOrWhiteSpace(droppedFilePath(e)))
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        /// <summary>
        /// Accepts a drop of exactly one file whose extension matches StringPool.Get(12242)
        /// case-insensitively. Several files, or other data, give null.
        /// </summary>
        internal static string droppedFilePath(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null && files.Length == 1)
                {
                    if (string.Equals(Path.GetExtension(files[0]), StringPool.Get(12242), StringComparison.InvariantCultureIgnoreCase))
                    {
                        return files[0];
                    }
                }
            }

            return null;
        }

        private Size getPrintableSize()
        {
            // Reads the imageable area of the default printer's default ticket, rounded to whole
            // units, with pool sizes when the printer reports none.
            PrintQueue defaultPrintQueue = LocalPrintServer.GetDefaultPrintQueue();
            PageImageableArea imageableArea = defaultPrintQueue.GetPrintCapabilities(defaultPrintQueue.DefaultPrintTicket).PageImageableArea;
            double height = imageableArea != null ? Math.Round(imageableArea.ExtentHeight) : ConstantPool.ReadDouble(2884);
            double width = imageableArea != null ? Math.Round(imageableArea.ExtentWidth) : ConstantPool.ReadDouble(2892);

            // Landscape swaps width and height.
            if (!_isLandscape)
            {
                return new Size(width, height);
            }

            return new Size(height, width);
        }

        /// <summary>
        /// Runs on the UI thread after a failed check; askForLicense true offers activation and
        /// false shows a plain error. Unless the loop below loads a valid licence, the user may
        /// save changes, without a Cancel choice, and the window closes.
        /// </summary>
        private void handleLicenseCheckResult(bool askForLicense)
        {
            if (askForLicense)
            {
                // The prompt repeats while the user answers Yes, opening the activation dialog,
                // and the licence then loaded is still not valid. A valid licence returns and leaves the window open; any other
                // answer falls through to the save prompt and closes the window.
                while (MessageBoxHelper.ShowOwnedYesNoMessage(this, StringPool.Get(12251), StringPool.Get(12653), StringPool.Get(12710), StringPool.Get(12721), MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    new ActivationDialog(AppData.DataFilePath, ConstantPool.ReadInt32(4164) != 0, (Cymevik.Core.Wpf.CymevikFreeEditions)ConstantPool.ReadInt32(4168)).ShowDialog();
                    using (LicenseManager license = new LicenseManager((ActivationMode)ConstantPool.ReadInt32(2900), AppData.DataFilePath, null))
                    {
                        if (license.LoadLicense() && license.CheckClockSkew(AppLogger.GetLogger()) && license.GetStatus() == LogicNP.CryptoLicensing.LicenseStatus.Valid)
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show(this, StringPool.Get(12734), StringPool.Get(12653), MessageBoxButton.OK, MessageBoxImage.Error);
            }

            if (hasUnsavedChanges())
            {
                askToSaveChanges(false, false);
            }

            // Clearing the grids first makes hasUnsavedChanges false in OnClosing, so the save
            // prompt is not shown twice.
            resetMusicDocument();
            Close();
        }

        private bool isLicenseValid()
        {
            try
            {
                // Returns true whenever the check ran, valid or not, and false only when it threw;
                // an invalid result is dealt with on the UI thread before returning.
                using (LicenseManager license = new LicenseManager((ActivationMode)ConstantPool.ReadInt32(2928), AppData.DataFilePath, null))
                {
                    bool isLoaded = license.LoadLicense();
                    bool isValid = false;

                    // HasAll needs every bit of the ConstantPool.ReadInt32(2936) mask to be present in the status.
                    // Only then is CheckClockSkew consulted, and a failed load skips both
                    // tests.
                    if (isLoaded && EnumsNET.FlagEnums.HasAllFlags(license.GetStatus(), (LogicNP.CryptoLicensing.LicenseStatus)ConstantPool.ReadInt32(2936)))
                    {
                        isValid = license.CheckClockSkew(AppLogger.GetLogger());
                    }

                    if (!isValid)
                    {
                        AppLogger.ReportException(new Exception(StringPool.Get(12906)));
                        AppLogger.DebugLabeled(StringPool.Get(12979), isLoaded ? license.GetStatus().ToString() : StringPool.Get(13038), false);
                        AppLogger.DebugMasked(StringPool.Get(13067) + isValid, false);
                        // isValid is false here, so handleLicenseCheckResult gets true and offers
                        // activation. Dispatcher.Invoke blocks this worker until the user is done.
                        Dispatcher.Invoke(new Action(() => handleLicenseCheckResult(!isValid)));
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                AppLogger.ErrorMasked(StringPool.Get(13116), false);
                AppLogger.ReportException(ex);
                return false;
            }
        }

        private Tuple<List<MusicCellTextBox>, int> getCurrentCollectionAndIndex()
        {
            List<MusicCellTextBox> musicCellGroup = null;
            int index = 0;

            // Lyric and note cells map to their own lists; any other type gives a null list and
            // index 0. The focused cell must be in the matching index map.
            switch (_lastFocusedCell.CellType)
            {
                case MusicCellType.NotationLyrics:
                    musicCellGroup = _simpleCells;
                    index = _simpleCellIndices[_lastFocusedCell];
                    break;

                case MusicCellType.Note:
                    musicCellGroup = _editableCells;
                    index = _editableCellIndices[_lastFocusedCell];
                    break;
            }

            return Tuple.Create(musicCellGroup, index);
        }

        internal void ShiftCellsLeft()
        {
            // Moves texts one place left from the cell before the focused one to the end and
            // empties the last cell. Example: A B C D with focus on C start at index 1 and give A
            // C D and an empty last cell, so B is dropped.
            if (_lastFocusedCell == null)
            {
                return;
            }

            Tuple<List<MusicCellTextBox>, int> tuple = getCurrentCollectionAndIndex();
            List<MusicCellTextBox> cells = tuple.Item1;
            int index = tuple.Item2;

            if (cells != null)
            {
                addUndoRecord(_undoRecords);

                // At index 0 the shift starts at the focused cell itself, whose text is dropped.
                if (index > 0)
                {
                    index -= 1;
                }

                for (int cellIndex = index; cellIndex < cells.Count - 1; cellIndex++)
                {
                    cells[cellIndex].SetTextSilently(cells[cellIndex + 1].Text);
                }

                if (index < cells.Count)
                {
                    cells[cells.Count - 1].SetTextSilently(string.Empty);
                }
            }
        }

        internal void ShiftCellsRight()
        {
            // Moves texts one place right from the focused cell to the end; the focused cell
            // becomes empty and the last text is dropped. Example: A B C D with focus on B give A,
            // empty, B, C.
            if (_lastFocusedCell == null)
            {
                return;
            }

            Tuple<List<MusicCellTextBox>, int> tuple = getCurrentCollectionAndIndex();
            List<MusicCellTextBox> cells = tuple.Item1;
            int index = tuple.Item2;

            if (cells != null)
            {
                addUndoRecord(_undoRecords);

                // Each cell takes the text held over from the cell before it; the first one takes
                // the empty string.
                string text = string.Empty;

                for (int cellIndex = index; cellIndex < cells.Count; cellIndex++)
                {
                    MusicCellTextBox cell = cells[cellIndex];
                    string temporaryText = text;
                    text = cell.Text;
                    cell.SetTextSilently(temporaryText);
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            try
            {
                // Errors while releasing resources are reported, and shutdown still goes ahead.
                disposeFields(true);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(13169), ex), false, this);
            }

            base.OnClosed(e);

            // Shutting down the application here means closing this window ends the process.
            Application.Current.Shutdown();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            try
            {
                // Prompts only when there are unsaved changes; layout, settings and the worker
                // releases below run only if closing goes ahead.
                if (hasUnsavedChanges())
                {
                    MessageBoxResult messageBoxResult = MessageBox.Show(StringPool.Get(13242), StringPool.Get(11056), MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Yes);

                    if (messageBoxResult == MessageBoxResult.No)
                    {
                        e.Cancel = false;
                    }
                    else if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        // A cancelled save dialog keeps the window open.
                        e.Cancel = !SaveDocument(false);
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }

                if (!e.Cancel)
                {
                    saveWindowLayout();
                    // The false arguments skip the per-list settings save; the Save call below
                    // persists everything in one go.
                    saveRecentDocuments(false);
                    saveRecentSections(false);

                    Settings.Default.ShowGridLines = _showGridLines;
                    Settings.Default.AutoTab = AutoTab;
                    // Stores the name of the combo entry at _selectedExpansionIndex, when there are
                    // expansion sets. The constructor matches that name case-insensitively to
                    // restore the selection.
                    if (cb_ShortcutTextExpansions.Items.Count > 0)
                    {
                        Settings.Default.SelectedExpansionSet = ((ComboBoxItem)cb_ShortcutTextExpansions.Items.GetItemAt(_selectedExpansionIndex)).Content.ToString();
                    }

                    Settings.Default.Save();

                    // The validation loop is released first. Then, in the editor, this blocks
                    // until loadCurrentSection has signalled, so a section load still in progress
                    // finishes before the window goes; the viewer never starts one.
                    _validationThreadExitingEvent.Set();
                    if (!_viewerMode)
                    {
                        _currentSectionLoadedEvent.WaitOne();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(13372), ex), false, this);
            }

            base.OnClosing(e);
        }

        private bool moveFocusWithArrowKey(KeyEventArgs e)
        {
            // Handles Ctrl+arrow by extending the range one step in that direction. It returns
            // whether the key was an arrow, even when no cell was found, so the caller marks every
            // Ctrl+arrow handled.
            FocusNavigationDirection? direction = null;

            switch (e.Key)
            {
                case Key.Up:
                    direction = FocusNavigationDirection.Up;
                    break;

                case Key.Down:
                    direction = FocusNavigationDirection.Down;
                    break;

                case Key.Left:
                    direction = FocusNavigationDirection.Left;
                    break;

                case Key.Right:
                    direction = FocusNavigationDirection.Right;
                    break;
            }

            if (direction.HasValue)
            {
                MusicCellTextBox musicCellTextBox = findNextTextCell(direction.Value);
                if (musicCellTextBox != null)
                {
                    extendSelectionTo(musicCellTextBox);
                }
            }

            return direction.HasValue;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            try
            {
                // Runs before cells see the key, so arrows, Enter and Backspace can be taken from
                // the text boxes. Branches are tried in order: Ctrl+Shift+Left or Right shift
                // texts, Ctrl+arrows extend a range, Delete clears a range, Shift+Up or Down move
                // the focused section, then plain keys.
                bool isControlDown = EnumsNET.FlagEnums.HasAllFlags(Keyboard.Modifiers, ModifierKeys.Control);
                bool isShiftDown = EnumsNET.FlagEnums.HasAllFlags(Keyboard.Modifiers, ModifierKeys.Shift);

                if (isControlDown && isShiftDown && (e.Key == Key.Left || e.Key == Key.Right))
                {
                    e.Handled = true;
                    if (e.Key == Key.Left)
                    {
                        ShiftCellsLeft();
                    }
                    else
                    {
                        ShiftCellsRight();
                    }
                }
                else if (isControlDown && !isShiftDown && moveFocusWithArrowKey(e))
                {
                    e.Handled = true;
                }
                else if (IsRangeSelected && e.Key == Key.Delete)
                {
                    clearSelectedCells();
                    e.Handled = true;
                }
                else if (isShiftDown)
                {
                    // Shift with any other key is left to the cells, so typing capitals is
                    // unaffected.
                    bool moveUp = e.Key == Key.Up;
                    if (moveUp || e.Key == Key.Down)
                    {
                        if (CurrentFocusedGrid != null)
                        {
                            moveGrid(Grid.GetRow(CurrentFocusedGrid), moveUp);
                        }

                        e.Handled = true;
                    }
                }
                else
                {
                    switch (e.Key)
                    {
                        case Key.Back:
                            // Backspace in an empty cell jumps to the end of the previous tab-stop
                            // cell rather than deleting.
                            if (_lastFocusedCell != null && string.IsNullOrEmpty(_lastFocusedCell.Text))
                            {
                                MusicCellTextBox previousCell = findAdjacentCell(_textCells, _cellGridIndices, true);
                                if (previousCell != null)
                                {
                                    previousCell.Focus();
                                    previousCell.BringIntoView();
                                    previousCell.Select(previousCell.Text.Length, 0);
                                    e.Handled = true;
                                }
                            }

                            break;

                        case Key.Enter:
                            // isControlDown is passed as the up flag, so Ctrl+Enter moves up a
                            // row.
                            moveFocusUpOrDown(isControlDown);
                            e.Handled = true;
                            break;

                        case Key.Up:
                            // Arrows are left to the expansion combo while its list is open or it
                            // has focus.
                            if (cb_ShortcutTextExpansions.IsDropDownOpen || cb_ShortcutTextExpansions.IsKeyboardFocusWithin)
                            {
                                break;
                            }

                            moveFocusUp();
                            e.Handled = true;
                            break;

                        case Key.Down:
                            if (cb_ShortcutTextExpansions.IsDropDownOpen || cb_ShortcutTextExpansions.IsKeyboardFocusWithin)
                            {
                                break;
                            }

                            moveFocusDown();
                            e.Handled = true;
                            break;

                        case Key.Left:
                        case Key.Right:
                            // With a range, a plain Left or Right ends it and moves focus one cell
                            // on from its moving end. The next cell is found before clearing,
                            // because findNextTextCell reads _selectionEnd, which clearing resets.
                            if (_selectionEnd != -1)
                            {
                                MusicCellTextBox nextCell = findNextTextCell(e.Key == Key.Left ? FocusNavigationDirection.Left : FocusNavigationDirection.Right);
                                clearAllSelectedCells();
                                if (nextCell != null)
                                {
                                    nextCell.Focus();
                                    nextCell.BringIntoView();
                                }

                                e.Handled = true;
                            }

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(13445), ex), false, this);
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                // While a range exists every key is marked handled here: Ctrl+Up or Down apply the
                // case shift to its note cells, Ctrl+C copies and Ctrl+V pastes outside viewer
                // mode, and all other keys do nothing.
                if (IsRangeSelected)
                {
                    bool octaveUp = e.Key == Key.Up;
                    bool isControlDown = EnumsNET.FlagEnums.HasAllFlags(Keyboard.Modifiers, ModifierKeys.Control);

                    if (isControlDown && (octaveUp || e.Key == Key.Down))
                    {
                        foreach (MusicCellTextBox cell in _selectedCells.Where(item => item.CellType == MusicCellType.Note))
                        {
                            cell.ApplyCaseShift(octaveUp);
                        }
                    }
                    else if (!_viewerMode && isControlDown && (e.Key == Key.C || e.Key == Key.V))
                    {
                        if (e.Key == Key.C)
                        {
                            CopyToClipboard();
                        }
                        else
                        {
                            PasteFromClipboard();
                        }
                    }

                    e.Handled = true;
                    base.OnKeyDown(e);
                    return;
                }

                // In an empty focused cell some keys act on the end of the previous cell of the
                // same kind instead.
                if (_lastFocusedCell != null && string.IsNullOrEmpty(_lastFocusedCell.Text))
                {
                    MusicCellType musicCellType = _lastFocusedCell.CellType;
                    Key key = e.Key;

                    if (musicCellType == MusicCellType.NotationLyrics)
                    {
                        // In an empty lyric cell, the pool key toggles case through
                        // shiftTextCharacterVariation.
                        if ((int)key == ConstantPool.ReadInt32(3272))
                        {
                            shiftTextCharacterVariation(e, false);
                        }
                    }
                    else if (musicCellType == MusicCellType.Note)
                    {
                        bool forwardWithControl = false;
                        bool forwardKey = false;

                        // The key code must be 0 to 3 above either ConstantPool.ReadInt32(3232) or ConstantPool.ReadInt32(3236). For
                        // example, base plus 2 counts and base plus 4 does not. The outer test
                        // caps the code at ConstantPool.ReadInt32(3228).
                        if ((int)key <= ConstantPool.ReadInt32(3228))
                        {
                            int firstRangeOffset = (int)key - ConstantPool.ReadInt32(3232);
                            int secondRangeOffset = (int)key - ConstantPool.ReadInt32(3236);
                            if ((firstRangeOffset >= 0 && firstRangeOffset <= 3) || (secondRangeOffset >= 0 && secondRangeOffset <= 3))
                            {
                                forwardKey = true;
                            }
                        }
                        else if ((int)key == ConstantPool.ReadInt32(3240) || (int)key == ConstantPool.ReadInt32(3244))
                        {
                            // These two key codes are forwarded only with Ctrl held.
                            forwardWithControl = EnumsNET.FlagEnums.HasAllFlags(Keyboard.Modifiers, ModifierKeys.Control);
                        }

                        e.Handled = forwardWithControl || forwardKey;

                        int cellIndex;
                        if ((forwardWithControl || forwardKey) && _editableCellIndices.TryGetValue(_lastFocusedCell, out cellIndex))
                        {
                            cellIndex -= 1;
                            if (cellIndex >= 0)
                            {
                                MusicCellTextBox previousCell = _editableCells[cellIndex];
                                // The caret goes to the end of the previous note cell before the
                                // key is applied there.
                                previousCell.Select(previousCell.Text.Length, 0);
                                if (forwardWithControl)
                                {
                                    previousCell.HandleCaseShiftKey(e);
                                }

                                if (forwardKey)
                                {
                                    previousCell.ApplyShiftedKey(e);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(13518), ex), false, this);
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // Ctrl+click on a cell extends the range from the focused cell, and a plain click on a
            // cell ends any range. Clicks off cells change nothing.
            MusicCellTextBox musicCellTextBox = VisualTreeUtils.FindAncestor<MusicCellTextBox>(Mouse.DirectlyOver as DependencyObject);
            if (musicCellTextBox == null)
            {
                return;
            }

            if (EnumsNET.FlagEnums.HasAllFlags(Keyboard.Modifiers, ModifierKeys.Control))
            {
                if (_lastFocusedCell == null)
                {
                    return;
                }

                extendSelectionTo(musicCellTextBox);
                return;
            }

            if (_selectedCells != null)
            {
                clearAllSelectedCells();
            }
        }

        /// <param name="skipFocusedCell">Set to <c>true</c> to go straight to the previous lyric cell</param>
        private void shiftTextCharacterVariation(RoutedEventArgs e, bool skipFocusedCell)
        {
            // Toggles case in the focused cell; when that leaves the event unhandled, or
            // skipFocusedCell is true, the toggle goes to the end of the previous lyric cell.
            if (!skipFocusedCell)
            {
                if (_lastFocusedCell != null)
                {
                    _lastFocusedCell.ToggleSelectionCase(e);
                    if (e.Handled)
                    {
                        return;
                    }
                }
            }

            int cellIndex;
            if (_simpleCellIndices.TryGetValue(_lastFocusedCell, out cellIndex))
            {
                cellIndex -= 1;
                if (cellIndex >= 0)
                {
                    MusicCellTextBox previousCell = _simpleCells[cellIndex];
                    previousCell.Select(previousCell.Text.Length, 0);
                    previousCell.ToggleSelectionCase(e);
                }
            }
        }

        private void FileExitMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(13591), ex), false, this);
            }

            e.Handled = true;
        }

        private void HiddenFirstBox_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // A hidden stop before the first section: when tab navigation reaches it, focus is
                // passed into the first grid.
                if (_grids.Count > 0)
                {
                    _grids.First().Grid.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(13664), ex), false, this);
            }

            e.Handled = true;
        }

        private void HiddenLastBox_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_grids.Count > 0)
                {
                    GridElement gridElement = _grids.Last();
                    // Tabbing past the end adds a section from a copy of the last section when it repeats
                    // automatically; otherwise focus goes back to the last cell.
                    if (gridElement.Section.AutoRepeat)
                    {
                        SplashPanel grid = createBlankGrid(new MusicSection(gridElement.Section), true);
                        setLastFocusedCell(grid);
                        buildEditableCellCollections();
                    }
                    else
                    {
                        gridElement.Grid.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(13737), ex), false, this);
            }

            e.Handled = true;
        }

        private void SectionShowGridLines_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The state is read from the menu item, not the event.
                _showGridLines = menuItem_ShowGridLines.IsChecked;
                showGridLines(_showGridLines);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(13810), ex), false, this);
            }

            e.Handled = true;
        }

        private void EditAutoTabItem_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Copies the menu state to AutoTab and shows on or off in the status bar, in green
                // or ivory.
                AutoTab = menuItem_AutoTabOnNoteEntry.IsChecked;
                lblAutoTabOnOff.Content = StringPool.Get(13883) + (AutoTab ? StringPool.Get(13917) : StringPool.Get(13910));
                lblAutoTabOnOff.Foreground = AutoTab ? SectionGridBuilder.SpringGreenBrush : SectionGridBuilder.IvoryBrush;
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(13922), ex), false, this);
            }

            e.Handled = true;
        }

        private void EditAutoOctaveItem_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The mode flips on each call, and the new value goes to every cell in every grid.
                _autoOctave = !_autoOctave;
                lblOctaveOnOff.Content = StringPool.Get(13995) + (_autoOctave ? StringPool.Get(13917) : StringPool.Get(13910));
                lblOctaveOnOff.Foreground = _autoOctave ? SectionGridBuilder.SpringGreenBrush : SectionGridBuilder.IvoryBrush;

                foreach (MusicCellTextBox musicCellTextBox in _grids.Select(element => element.Grid).SelectMany(grid => grid.Children.OfType<MusicCellTextBox>()))
                {
                    musicCellTextBox.SetOverwriting(_autoOctave);
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(14028), ex), false, this);
            }
        }

        private void FilePrintPortraitItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The orientation and margin handlers only set the field and the menu checks;
                // printing and saving read the fields.
                _isLandscape = false;
                menuItem_PrintPortrait.IsChecked = true;
                menuItem_PrintLandscape.IsChecked = false;
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(14101), ex), false, this);
            }

            e.Handled = true;
        }

        private void FilePrintLandscapeItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _isLandscape = true;
                menuItem_PrintPortrait.IsChecked = false;
                menuItem_PrintLandscape.IsChecked = true;
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(14174), ex), false, this);
            }

            e.Handled = true;
        }

        private void FilePrintSmallMargin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _docMargin = ConstantPool.ReadDouble(3412);
                menuItem_PrintNormalMargin.IsChecked = false;
                menuItem_PrintSmallMargin.IsChecked = true;
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(14247), ex), false, this);
            }

            e.Handled = true;
        }

        private void FilePrintNormalMargin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _docMargin = ConstantPool.ReadDouble(3436);
                menuItem_PrintNormalMargin.IsChecked = true;
                menuItem_PrintSmallMargin.IsChecked = false;
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(14320), ex), false, this);
            }
        }

        private void InsertBlankLineCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // If the worker load has not finished, the UI thread blocks here until it does.
                _currentSectionLoadedEvent.WaitOne();

                // A clone of the loaded blank line goes in after the focused section, with an undo
                // record.
                SplashPanel grid = createBlankGrid(_currentSection.Clone(true), true);
                setLastFocusedCell(grid);

                buildEditableCellCollections();
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(14566), ex), false, this);
            }

            e.Handled = true;
        }

        private void DuplicateSectionCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (CurrentFocusedGrid != null)
                {
                    int gridIndex = Grid.GetRow(CurrentFocusedGrid);

                    // A clone of the focused section goes in directly after it, and focus moves to
                    // the copy's first cell.
                    SplashPanel grid = createBlankGrid(_grids[gridIndex].Section.Clone(true), true);
                    setLastFocusedCell(grid);

                    buildEditableCellCollections();
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(14639), ex), false, this);
            }

            e.Handled = true;
        }

        private void AlwaysCanExecuteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void ContainsAtLeastOneSection(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _grids != null && _grids.Count > 0;
            e.Handled = true;
        }

        private void DecreaseFontCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                double fontSize = TextElement.GetFontSize(mgBase);
                // Sizes above 8 shrink by 2, so 10 becomes 8 and 8 stays; 9 becomes 7.
                // IncreaseFontCommand has no upper limit.
                if (fontSize > 8.0)
                {
                    TextElement.SetFontSize(mgBase, fontSize - 2.0);
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(14712), ex), false, this);
            }

            e.Handled = true;
        }

        private void DeleteSectionCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // With no focused grid, nothing is deleted and no confirmation is shown.
                int gridIndex = CurrentFocusedGrid == null ? -1 : Grid.GetRow(CurrentFocusedGrid);
                if (gridIndex >= 0 && confirmDeleteSection())
                {
                    addUndoRecord(_undoRecords);

                    int removedIndex = gridIndex;

                    // Cleared before removal so the next focus change does not try to deselect the
                    // removed grid, and no range or focused cell keeps a removed cell.
                    if (_selectedCells != null)
                    {
                        clearAllSelectedCells();
                    }

                    CurrentFocusedGrid = null;
                    _lastFocusedCell = null;
                    lblIndex.Content = string.Empty;

                    // Later grids move up one row. Example: deleting row 1 of 4 moves the grids at
                    // indexes 2 and 3 to rows 1 and 2.
                    for (int index = removedIndex + 1; index < _grids.Count; index++)
                    {
                        Grid.SetRow(_grids[index].Grid, gridIndex++);
                    }

                    _grids.RemoveAt(removedIndex);

                    // The child and row definition at the same index go too, keeping all three
                    // collections aligned.
                    mgBase.Children.RemoveAt(removedIndex);
                    mgBase.RowDefinitions.RemoveAt(removedIndex);
                    buildEditableCellCollections();

                    if (_grids.Count > 0)
                    {
                        // Focus goes to the grid now at the removed position, or to the new last
                        // one when the last was removed.
                        setLastFocusedCell(_grids[Math.Min(removedIndex, _grids.Count - 1)].Grid);
                    }
                }

                invalidateCommands();
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(14785), ex), false, this);
            }

            e.Handled = true;
        }

        private void IncreaseFontCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                double fontSize = TextElement.GetFontSize(mgBase);
                TextElement.SetFontSize(mgBase, fontSize + 2.0);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(14858), ex), false, this);
            }

            e.Handled = true;
        }

        private void MoveSectionDownCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (CurrentFocusedGrid != null)
                {
                    moveGrid(Grid.GetRow(CurrentFocusedGrid), false);
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(14931), ex), false, this);
            }

            e.Handled = true;
        }

        private void MoveSectionUpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (CurrentFocusedGrid != null)
                {
                    moveGrid(Grid.GetRow(CurrentFocusedGrid), true);
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15004), ex), false, this);
            }

            e.Handled = true;
        }

        private void NewFileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Goes ahead when nothing is unsaved or the user saves or discards. The document,
                // both undo stacks, path, title and hash are cleared, and the print settings go
                // back to portrait and the normal margin.
                if (!hasUnsavedChanges() || askToSaveChanges())
                {
                    resetMusicDocument();

                    _undoRecords.Clear();
                    _redoRecords.Clear();

                    _savedUndoCount = 0;
                    // The path becomes empty, not null; both count as no path.
                    _lastDocumentPath = string.Empty;
                    _longTitle = null;
                    _lastDocument = null;

                    updateTitleBar();

                    menuItem_PrintPortrait.IsChecked = true;
                    menuItem_PrintLandscape.IsChecked = false;
                    _isLandscape = false;

                    _docMargin = ConstantPool.ReadDouble(3664);
                    menuItem_PrintNormalMargin.IsChecked = true;
                    menuItem_PrintSmallMargin.IsChecked = false;

                    invalidateCommands();
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15077), ex), false, this);
            }

            e.Handled = true;
        }

        private void OpenFileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // A quick click stops the hold timer, so only the dialog appears and not the
                // recent menu.
                if (_openFileTimer.IsEnabled)
                {
                    _openFileTimer.Stop();
                }

                LoadDocument(null);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15150), ex), false, this);
            }

            e.Handled = true;
        }

        private void OpenFileButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Holding the button shows the recent menu only when there are recent documents.
                if (_recentDocuments.Count > 0)
                {
                    _openFileTimer.Start();
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15223), ex), false, this);
            }
        }

        private void OpenFileButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_openFileTimer.IsEnabled)
                {
                    _openFileTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15296), ex), false, this);
            }
        }

        private void OnOpenFileTimerTick(object sender, EventArgs e)
        {
            try
            {
                // Fires once: the timer stops, then the viewer or editor pop-up is rebuilt from
                // the recent documents and opened.
                _openFileTimer.Stop();
                ContextMenu contextMenu = _viewerMode ? cmOpenFileViewer : cmOpenFile;

                contextMenu.Items.Clear();

                foreach (string recentFileName in _recentDocuments)
                {
                    MenuItem menuItem = new MenuItem();
                    menuItem.Header = recentFileName;
                    menuItem.Click += RecentDocumentSubmenuItemClick;

                    contextMenu.Items.Add(menuItem);
                }

                contextMenu.IsOpen = true;
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15369), ex), false, this);
            }
        }

        /// <summary>
        /// Prints the document, laid out as in the preview, on the printer the user picks.
        /// </summary>
        private void printDocument()
        {
            PrintDialog printDialog = new PrintDialog();
            // The ticket's orientation is set before the dialog opens, so the dialog starts with
            // the document's orientation.
            printDialog.PrintTicket.PageOrientation = _isLandscape ? PageOrientation.Landscape : PageOrientation.Portrait;
            if (printDialog.ShowDialog() == true)
            {
                MusicDocumentPaginator printParameters = new MusicDocumentPaginator(getMusicDocument(), TextElement.GetFontFamily(mgBase), getPrintableSize(), _docMargin);
                // The print job is named after the long title, or empty without one.
                printDialog.PrintDocument(printParameters, _longTitle ?? string.Empty);
            }
        }

        private void PrintFileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                printDocument();
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15442), ex), false, this);
            }

            e.Handled = true;
        }

        private void PrintPreviewCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                printPreview();
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15515), ex), false, this);
            }

            e.Handled = true;
        }

        private void SaveAsFileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SaveDocument(true);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15588), ex), false, this);
            }

            e.Handled = true;
        }

        private void SaveFileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SaveDocument(false);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15661), ex), false, this);
            }

            e.Handled = true;
        }

        /// <summary>
        /// The section picker's choice goes in after the focused section and into the recent
        /// sections.
        /// </summary>
        private void InsertNewSectionCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                CyteTro.Sections.EditSectionWindow sectionWindow = new CyteTro.Sections.EditSectionWindow(this);
                sectionWindow.Owner = this;
                if (sectionWindow.ShowDialog() == true)
                {
                    SplashPanel grid = createBlankGrid(sectionWindow.MusicSection, true);
                    setLastFocusedCell(grid);

                    buildEditableCellCollections();
                    // A clone, not the inserted section object, is kept in the recent sections.
                    addRecentSection(sectionWindow.MusicSection.Clone(true));
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException("The section could not be inserted.", ex), false, this);
            }

            e.Handled = true;
        }

        private void InsertPageBreakCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // A clone of the template goes in after the focused section, with an undo record.
                SplashPanel grid = createBlankGrid(_blankSection.Clone(true), true);
                setLastFocusedCell(grid);

                buildEditableCellCollections();
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15734), ex), false, this);
            }
        }

        private void ShowAboutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                new CyteTro.AboutWindow(this).ShowDialog();
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15807), ex), false, this);
            }

            e.Handled = true;
        }

        private void ShowHelpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            Process documentationProcess = null;

            try
            {
                // The documentation target is a pool string; the Process handle is disposed at
                // once in finally.
                documentationProcess = Process.Start(new ProcessStartInfo(StringPool.Get(15880)));
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(15949), ex), false, this);
            }
            finally
            {
                if (documentationProcess != null)
                {
                    documentationProcess.Dispose();
                }
            }

            e.Handled = true;
        }

        // A single text goes into the given cell; several texts fill the following lyric cells.
        private void UpdateSimpleCells(MusicCellTextBox cell, string[] texts)
        {
            MusicCellTextBox lastCell = cell;
            if (texts.Length == 1)
            {
                // A single text replaces the span selected by two pool values.
                cell.Select(ConstantPool.ReadInt32(3784), ConstantPool.ReadInt32(3788));
                cell.ReplaceSelection(texts[0], false);
            }
            else
            {
                int simpleCellIndex;
                if (!_simpleCellIndices.TryGetValue(cell, out simpleCellIndex))
                {
                    return;
                }

                // Refuses when the texts would run past the last lyric cell. Example: 3 texts from
                // index 8 of 10 lyric cells need indexes 8 to 10, but only 2 remain, so the
                // warning shows.
                if (texts.Length > _simpleCells.Count - simpleCellIndex)
                {
                    MessageBox.Show(this, StringPool.Get(16022), StringPool.Get(16158), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The check for existing text starts a pool offset past the start cell; any text
                // found asks before overwriting.
                if (_simpleCells.Skip(simpleCellIndex + ConstantPool.ReadInt32(3812)).Take(texts.Length).Any(item => !string.IsNullOrEmpty(item.Text)))
                {
                    if (MessageBox.Show(this, StringPool.Get(16207), StringPool.Get(16316), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                // The last filled cell is where auto-tab continues from.
                lastCell = _simpleCells[simpleCellIndex + texts.Length - 1];
                for (int index = 0; index < texts.Length; index++)
                {
                    MusicCellTextBox targetCell = _simpleCells[index + simpleCellIndex];
                    // Each target's whole text is replaced, starting with the cell that raised the
                    // expansion.
                    targetCell.Select(0, targetCell.Text.Length);
                    targetCell.ReplaceSelection(texts[index], false);
                }
            }

            if (AutoTab)
            {
                moveToNextCell(this, lastCell, _simpleCellIndices, _simpleCells);
            }
        }

        /// <summary>
        /// Pastes cells copied by CopyToClipboard. The targets are the selected range, or the run
        /// of text cells from the focused cell, cut short at the end of the document. Nothing is
        /// pasted unless MusicCellComparer judges every incoming cell equal to its target in turn; a count
        /// mismatch and any other mismatch show different status messages. Example: 4 copied cells
        /// pasted at position 8 of 10 text cells give only 2 targets, so the count message shows.
        /// </summary>
        internal void PasteFromClipboard()
        {
            if (!Clipboard.ContainsData(StringPool.Get(2181)))
            {
                return;
            }

            if (!IsRangeSelected && _lastFocusedCell == null)
            {
                return;
            }

            // Decoding uses this window's _clipboardKey, the same key CopyToClipboard encodes
            // with.
            byte[] clipboardData = ClipboardCodec.Decode(Clipboard.GetData(StringPool.Get(2181)) as string, _clipboardKey);
            List<MusicCell> incomingCells = JsonHelper.Deserialize<List<MusicCell>>(Encoding.UTF8.GetString(clipboardData));
            List<MusicCellTextBox> targetCells;

            if (IsRangeSelected)
            {
                targetCells = _selectedCells;
            }
            else
            {
                int lastFocusedIndex;
                if (!_cellGridIndices.TryGetValue(_lastFocusedCell, out lastFocusedIndex))
                {
                    return;
                }

                // Targets run from the focused cell through _textCells, so comment or label cells
                // that are tab stops can be among them.
                targetCells = _textCells.Skip(lastFocusedIndex).Take(Math.Min(incomingCells.Count, _textCells.Count - lastFocusedIndex)).ToList();
            }

            if (!incomingCells.SequenceEqual(targetCells.Select(item => item.Cell), new MusicCellComparer()))
            {
                if (targetCells.Count != incomingCells.Count)
                {
                    showStatusMessage(StringPool.Get(16349));
                    return;
                }

                showStatusMessage(StringPool.Get(16404));
                return;
            }

            // The write is posted at background priority, after the current key or command
            // finishes; confirmation is asked only when some target has text.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (targetCells.All(item => string.IsNullOrEmpty(item.Text))
                    || MessageBox.Show(this, StringPool.Get(21054), StringPool.Get(16316), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // One undo record covers the whole paste.
                    addUndoRecord(_undoRecords);

                    for (int index = 0; index < incomingCells.Count; index++)
                    {
                        MusicCell musicCell = incomingCells[index];
                        MusicCellTextBox targetCell = targetCells[index];
                        // Text and formatting come from the incoming cell; alignment, colour,
                        // weight and both underlines are set on the text box.
                        targetCell.SetTextSilently(musicCell.Text);
                        targetCell.HorizontalContentAlignment = musicCell.Alignment;
                        targetCell.Foreground = BrushFactory.CreateFrozen(musicCell.FontColor);
                        targetCell.FontWeight = musicCell.Bold ? FontWeights.Bold : FontWeights.Normal;
                        targetCell.Underline = musicCell.Underline;
                        targetCell.DoubleUnderline = musicCell.DoubleUnderline;
                    }
                }
            }), DispatcherPriority.Background);
        }

        private void showStatusMessage(string message)
        {
            // Setting the event first releases an earlier message task still waiting on it; its
            // WaitOne returns true and it skips its clear. The new task shows its text, resets the
            // event, and clears the label only if no newer message arrives within ConstantPool.ReadInt32(4560).
            _statusMessageEvent.Set();

            Task.Factory.StartNew(() =>
            {
                Dispatcher.Invoke(new Action(() => lbl_Status.Content = message));
                _statusMessageEvent.Reset();

                if (!_statusMessageEvent.WaitOne(ConstantPool.ReadInt32(4560)))
                {
                    Dispatcher.Invoke(new Func<object>(clearStatusMessage));
                }
            });
        }

        /// <summary>
        /// Puts two formats on the clipboard. The cell list goes under StringPool.Get(2181), encoded with
        /// _clipboardKey. The cell texts also go in as plain text, joined by StringPool.Get(16519). Example:
        /// cells "a", "b", "c" give "a" + separator + "b" + separator + "c". PasteFromClipboard
        /// reads only the StringPool.Get(2181) format.
        /// </summary>
        internal void CopyToClipboard()
        {
            try
            {
                if (!IsRangeSelected)
                {
                    return;
                }

                List<MusicCell> cells = new List<MusicCell>(_selectedCells.Count);
                // The capacity estimates ConstantPool.ReadInt32(3860) characters per cell; the builder grows past
                // it when needed.
                StringBuilder text = new StringBuilder(_selectedCells.Count * ConstantPool.ReadInt32(3860));
                bool isFirstCell = true;

                foreach (MusicCell musicCell in _selectedCells.Select(item => item.Cell))
                {
                    cells.Add(musicCell);
                    if (!isFirstCell)
                    {
                        text.Append(StringPool.Get(16519) + musicCell.Text);
                    }
                    else
                    {
                        text.Append(musicCell.Text);
                        isFirstCell = false;
                    }
                }

                DataObject dataObject = new DataObject();
                string encodedCells = ClipboardCodec.Encode(Encoding.UTF8.GetBytes(JsonHelper.Serialize(cells, false)), _clipboardKey);
                dataObject.SetData(StringPool.Get(2181), encodedCells);
                dataObject.SetText(text.ToString());
                Clipboard.SetDataObject(dataObject);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(16522), ex), false, this);
            }
        }

        /// <summary>
        /// A cell's Cut: the selected range is copied, then cleared once the user confirms.
        /// </summary>
        internal void CutToClipboard()
        {
            CopyToClipboard();
            clearSelectedCells();
        }

        /// <summary>
        /// Saves the log folder as a zip file where the user chooses.
        /// </summary>
        private void ZipApplicationLogsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Zip files (*.zip)|*.zip";
                if (saveFileDialog.ShowDialog(this) == true)
                {
                    AppLogger.ZipLogFolder(saveFileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException("The logs could not be saved.", ex), false, this);
            }

            e.Handled = true;
        }

        private void SendApplicationLogsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The licence object is disposed in finally even when ShowSendLogsWindow throws.
            LicenseManager license = null;

            try
            {
                license = new LicenseManager((ActivationMode)ConstantPool.ReadInt32(3884), AppData.DataFilePath, null);
                AppLogger.ShowSendLogsWindow(this, license);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(16595), ex), false, this);
            }
            finally
            {
                if (license != null)
                {
                    license.Dispose();
                }
            }

            e.Handled = true;
        }

        private void shiftOctave(bool up)
        {
            // With a range, every note cell in it takes the shift. Otherwise the focused note cell
            // does, and when its ApplyCaseShift returns false the shift goes to the end of the
            // previous note cell.
            if (IsRangeSelected)
            {
                foreach (MusicCellTextBox cell in _selectedCells.Where(item => item.CellType == MusicCellType.Note))
                {
                    cell.ApplyCaseShift(up);
                }
            }
            else
            {
                if (_lastFocusedCell == null || _lastFocusedCell.CellType != MusicCellType.Note)
                {
                    return;
                }

                int cellIndex;
                if (!_lastFocusedCell.ApplyCaseShift(up) && _editableCellIndices.TryGetValue(_lastFocusedCell, out cellIndex))
                {
                    cellIndex -= 1;
                    if (cellIndex >= 0)
                    {
                        MusicCellTextBox previousCell = _editableCells[cellIndex];
                        previousCell.Select(previousCell.Text.Length, 0);
                        previousCell.ApplyCaseShift(up);
                    }
                }
            }
        }

        private void ShiftOctaveDownCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                shiftOctave(false);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(16786), ex), false, this);
            }

            e.Handled = true;
        }

        private void ShiftOctaveUpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                shiftOctave(true);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(16859), ex), false, this);
            }

            e.Handled = true;
        }

        private void ToggleCellBoldStateCommand(object sender, RoutedEventArgs e)
        {
            if (_lastFocusedCell == null)
            {
                return;
            }

            MusicCell musicCell = _lastFocusedCell.Cell;
            if (musicCell == null)
            {
                return;
            }

            // The new state is the opposite of the focused cell's, and that one value goes to
            // every selected cell. Example: a bold focused cell makes the whole range non-bold,
            // mixed or not.
            bool isBold = !musicCell.Bold;
            boldButton.IsChecked = isBold;

            FontWeight fontWeight = isBold ? FontWeights.Bold : FontWeights.Normal;

            if (IsRangeSelected)
            {
                foreach (MusicCellTextBox cell in _selectedCells)
                {
                    musicCell = cell.Cell;

                    musicCell.Bold = isBold;
                    cell.FontWeight = fontWeight;
                }
            }
            else
            {
                musicCell.Bold = isBold;
                _lastFocusedCell.FontWeight = fontWeight;
            }
        }

        private void ToggleCellUnderlineStateCommand(object sender, RoutedEventArgs e)
        {
            if (_lastFocusedCell == null)
            {
                return;
            }

            MusicCell musicCell = _lastFocusedCell.Cell;
            if (musicCell == null)
            {
                return;
            }

            // As with bold, the focused cell decides the new state for the whole range; here the
            // text box's Underline property is set rather than the MusicCell.
            bool isUnderlined = !musicCell.Underline;
            underlineButton.IsChecked = isUnderlined;

            // Turning single underline on clears the double-underline button, and the
            // double-underline toggle does the reverse; the Underline and DoubleUnderline setters set the cells themselves.
            if (isUnderlined)
            {
                doubleUnderlineButton.IsChecked = false;
            }

            if (IsRangeSelected)
            {
                foreach (MusicCellTextBox cell in _selectedCells)
                {
                    cell.Underline = isUnderlined;
                }
            }
            else
            {
                _lastFocusedCell.Underline = isUnderlined;
            }
        }

        private void ToggleCellDoubleUnderlineStateCommand(object sender, RoutedEventArgs e)
        {
            if (_lastFocusedCell == null)
            {
                return;
            }

            MusicCell musicCell = _lastFocusedCell.Cell;
            if (musicCell == null)
            {
                return;
            }

            // The double underline follows the same rule, and turning it on clears the
            // single-underline button.
            bool isDoubleUnderlined = !musicCell.DoubleUnderline;
            doubleUnderlineButton.IsChecked = isDoubleUnderlined;

            if (isDoubleUnderlined)
            {
                underlineButton.IsChecked = false;
            }

            if (IsRangeSelected)
            {
                foreach (MusicCellTextBox cell in _selectedCells)
                {
                    cell.DoubleUnderline = isDoubleUnderlined;
                }
            }
            else
            {
                _lastFocusedCell.DoubleUnderline = isDoubleUnderlined;
            }
        }

        private void ToggleAutoTabCommand(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the menu item changes; AutoTab is set by EditAutoTabItem_Checked, which
                // reads this item's state.
                menuItem_AutoTabOnNoteEntry.IsChecked = !menuItem_AutoTabOnNoteEntry.IsChecked;
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(16932), ex), false, this);
            }
        }

        private void RecentDocumentSubmenuItemClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                if (menuItem != null)
                {
                    string filePath = menuItem.Header as string;
                    // A missing file is reported and dropped from the recent list; otherwise it
                    // opens through LoadDocument, which may start a new process.
                    if (!File.Exists(filePath))
                    {
                        MessageBox.Show(StringPool.Get(17005) + filePath + StringPool.Get(17008), StringPool.Get(9412), MessageBoxButton.OK, MessageBoxImage.Warning);
                        removeRecentDocument(filePath);
                        return;
                    }

                    LoadDocument(filePath);
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(17115), ex), false, this);
            }

            e.Handled = true;
        }

        private void EditMenu_OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                // The font list is built on the first opening and then kept; when the catalog holds no fonts,
                // nothing is added.
                if (_segoeUiIndices.Count == 0 || menuItem_EditFonts.Items.Count > 0)
                {
                    return;
                }

                foreach (string fontName in _segoeUiIndices.Keys.OrderBy(name => name))
                {
                    MenuItem menuItem = new MenuItem();
                    menuItem.Header = fontName;
                    // StaysOpenOnClick keeps the menu open, so several fonts can be tried in a
                    // row.
                    menuItem.StaysOpenOnClick = true;

                    menuItem.Click += HandleFontFamilyClicked;

                    if (string.Equals(_selectedFont, fontName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        menuItem.IsChecked = true;
                    }

                    menuItem_EditFonts.Items.Add(menuItem);
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(17188), ex), false, this);
            }

            e.Handled = true;
        }

        private void HandleFontFamilyClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem selectedMenuItem = sender as MenuItem;
                if (selectedMenuItem == null)
                {
                    return;
                }

                string fontName = selectedMenuItem.Header as string;
                // Choosing the current font does nothing; otherwise the check mark moves and
                // mgBase takes the family, so every cell changes font and the new name is saved
                // with the document.
                if (string.Equals(_selectedFont, fontName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                _selectedFont = fontName;

                foreach (MenuItem item in menuItem_EditFonts.Items.Cast<MenuItem>())
                {
                    item.IsChecked = false;
                }

                selectedMenuItem.IsChecked = true;

                TextElement.SetFontFamily(mgBase, _segoeUiIndices[fontName]);
            }
            catch (Exception ex)
            {
                AppLogger.HandleException(ex, false);
            }

            e.Handled = true;
        }

        private void FileMenu_OnSubmenuOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                ItemCollection items = menuItem_RecentDocuments.Items;
                // The recent list is rebuilt on each opening and its entry disabled when empty;
                // FileMenu_OnSubmenuClosed empties it again.
                items.Clear();
                menuItem_RecentDocuments.IsEnabled = _recentDocuments.Count > 0;

                // For each Recent File in the List, create a MenuItem for it.
                foreach (string recentFileName in _recentDocuments)
                {
                    MenuItem menuItem = new MenuItem();

                    menuItem.Header = recentFileName;
                    menuItem.Click += RecentDocumentSubmenuItemClick;

                    items.Add(menuItem);
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(17261), ex), false, this);
            }

            e.Handled = true;
        }

        private void FileMenu_OnSubmenuClosed(object sender, RoutedEventArgs e)
        {
            try
            {
                menuItem_RecentDocuments.Items.Clear();
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(17334), ex), false, this);
            }

            e.Handled = true;
        }

        private void RecentDocumentsMenu_OnSubmenuClosed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void FontColorPicker_ColorChanged(object sender, ColorChangedEventArgs e)
        {
            try
            {
                if (_lastFocusedCell == null)
                {
                    return;
                }

                // The brush goes to every selected cell, or to the focused cell; e.Brush() is
                // called once per cell.
                if (IsRangeSelected)
                {
                    foreach (MusicCellTextBox cell in _selectedCells)
                    {
                        cell.Foreground = e.Brush();
                    }
                }
                else
                {
                    _lastFocusedCell.Foreground = e.Brush();
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(17407), ex), false, this);
            }
        }

        /// <summary>
        /// Enter moves focus down a row, as Down does; with Ctrl held it moves up a row.
        /// </summary>
        private void moveFocusUpOrDown(bool up)
        {
            if (up)
            {
                moveFocusUp();
            }
            else
            {
                moveFocusDown();
            }
        }

        private void moveFocusUp()
        {
            try
            {
                // With a range, moving up ends it and moves focus up from its moving end.
                // Otherwise focus moves up unless the cell is in the first row of the first
                // section.
                if (CurrentFocusedGrid == null || _lastFocusedCell == null)
                {
                    return;
                }

                if (_selectionEnd != -1)
                {
                    MusicCellTextBox selectionEndCell = _textCells[_selectionEnd];
                    clearAllSelectedCells();
                    selectionEndCell.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                }
                else
                {
                    int gridIndex = Grid.GetRow(CurrentFocusedGrid);
                    int rowIndex = Grid.GetRow(_lastFocusedCell);

                    if (gridIndex > 0 || rowIndex > 0)
                    {
                        _lastFocusedCell.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(17480), ex);
            }
        }

        private void moveFocusDown()
        {
            try
            {
                // Moving down mirrors moveFocusUp. Outside a range it stops at the pool-defined
                // last row of the last section and never lands on hiddenLastBox, whose focus
                // handler would add a repeating section.
                if (CurrentFocusedGrid == null || _lastFocusedCell == null)
                {
                    return;
                }

                if (_selectionEnd != -1)
                {
                    MusicCellTextBox selectionEndCell = _textCells[_selectionEnd];
                    clearAllSelectedCells();
                    selectionEndCell.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                }
                else
                {
                    int gridIndex = Grid.GetRow(CurrentFocusedGrid);
                    int rowIndex = Grid.GetRow(_lastFocusedCell);

                    if (gridIndex < mgBase.RowDefinitions.Count - ConstantPool.ReadInt32(4112) || rowIndex < CurrentFocusedGrid.RowDefinitions.Count - ConstantPool.ReadInt32(4116))
                    {
                        if (_lastFocusedCell.PredictFocus(FocusNavigationDirection.Down) != hiddenLastBox)
                        {
                            _lastFocusedCell.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CymevikException(StringPool.Get(17553), ex);
            }
        }

        private void TextCharacterVariationShiftCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Passing true sends the toggle straight to the previous lyric cell.
                shiftTextCharacterVariation(e, true);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(17626), ex), false, this);
            }
        }

        private void CopyCellsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                CopyToClipboard();
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(17699), ex), false, this);
            }

            e.Handled = true;
        }

        private void PasteCellsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                PasteFromClipboard();
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(17772), ex), false, this);
            }

            e.Handled = true;
        }

        private void clearAllSelectedCells()
        {
            // Removes highlights and forgets the range; _selectedCells must not be null when this
            // runs.
            foreach (MusicCellTextBox item in _selectedCells)
            {
                item.DeactivateHighlight();
            }

            _selectedCells = null;
            _selectionStart = -1;
            _selectionEnd = -1;
        }

        private void ClearSelectedCells(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                clearSelectedCells();
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(17845), ex), false, this);
            }
        }

        private void clearSelectedCells()
        {
            // After confirmation, one undo record is pushed and every selected cell's formatting
            // is reset. The range stays selected afterwards.
            if (_selectedCells == null || _selectedCells.Count == 0 || !confirmClearCells())
            {
                return;
            }

            addUndoRecord(_undoRecords);

            foreach (MusicCellTextBox item in _selectedCells)
            {
                item.ResetFormatting();
            }
        }

        private void HandleActivateLicenseItemClick(object sender, RoutedEventArgs e)
        {
            // Opens the activation dialog with the same arguments as the prompt in
            // handleLicenseCheckResult.
            new ActivationDialog(AppData.DataFilePath, ConstantPool.ReadInt32(4164) != 0, (Cymevik.Core.Wpf.CymevikFreeEditions)ConstantPool.ReadInt32(4168)).ShowDialog();
        }

        protected override void OnPreviewDragEnter(DragEventArgs e)
        {
            try
            {
                // All four drag phases, preview and bubbling, run the same test, so the drop
                // effect is the same in each.
                initDragEventHandler(e);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(17918), ex), false, this);
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            try
            {
                initDragEventHandler(e);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(17991), ex), false, this);
            }
        }

        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            try
            {
                initDragEventHandler(e);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(18064), ex), false, this);
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            try
            {
                initDragEventHandler(e);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(18137), ex), false, this);
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            try
            {
                string filePath = droppedFilePath(e);
                if (!string.IsNullOrEmpty(filePath))
                {
                    e.Handled = true;
                    // Loading is posted at background priority, so OnDrop returns before any
                    // dialog appears or the file loads.
                    Dispatcher.BeginInvoke(new Action(() => LoadDocument(filePath)), DispatcherPriority.Background);
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(18210), ex), false, this);
            }
        }

        private void HandleTextJustificationChanged(object sender, TextJustificationChangedEventArgs e)
        {
            if (_lastFocusedCell == null)
            {
                return;
            }

            try
            {
                HorizontalAlignment justification = e.TextAlignment;
                // A range takes the alignment on every cell; a single focused lyric or comment
                // cell ignores it.
                if (IsRangeSelected)
                {
                    foreach (MusicCellTextBox cell in _selectedCells)
                    {
                        cell.HorizontalContentAlignment = justification;
                    }
                }
                else
                {
                    if (_lastFocusedCell.CellType == MusicCellType.NotationLyrics || _lastFocusedCell.CellType == MusicCellType.Comment)
                    {
                        return;
                    }

                    _lastFocusedCell.HorizontalContentAlignment = justification;
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException(StringPool.Get(18283), ex), false, this);
            }
        }

        private void HandleTextExpansionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            ComboBoxItem currentlySelectedItem = cb_ShortcutTextExpansions.SelectedItem as ComboBoxItem;
            // A missing item or content gives a null name, which turns expansion off.
            string folderName = currentlySelectedItem == null || currentlySelectedItem.Content == null ? null : currentlySelectedItem.Content.ToString();
            ShortcutTextExpansions expansions;

            // A known set becomes the active map and its index is remembered for restoring and for
            // saving on close.
            if (!string.IsNullOrWhiteSpace(folderName) && _shortcutExpansions.TryGetValue(folderName, out expansions))
            {
                _selectedExpansions = expansions.ToPairDictionary();
                _selectedExpansionIndex = cb_ShortcutTextExpansions.SelectedIndex;

                return;
            }

            // An unknown name turns expansion off but keeps the remembered index.
            _selectedExpansions = null;
        }

        private void HandleToggleTextExpansion(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // When the combo is visible and at index 0, the remembered selection is restored and
            // the list opened, posted at background priority; in every other case index 0 is
            // selected.
            if (cb_ShortcutTextExpansions.IsVisible)
            {
                if (cb_ShortcutTextExpansions.SelectedIndex == 0)
                {
                    Dispatcher.BeginInvoke(new Action(restoreShortcutExpansionSelection), DispatcherPriority.Background);
                    return;
                }
            }

            cb_ShortcutTextExpansions.SelectedIndex = 0;
        }

        private void HandleShortcutExpansionComboBoxDropDownClosed(object sender, EventArgs e)
        {
            // Focus goes back to the last cell so typing continues there, or to lbl_FocusTarget
            // when no cell was focused.
            if (_lastFocusedCell != null)
            {
                _lastFocusedCell.Focus();
                return;
            }

            lbl_FocusTarget.Focus();
        }

        private void disposeFields(bool disposing)
        {
            if (disposing)
            {
                // The validation loop is told to stop and waited on for a pool-defined time before
                // its event is disposed; the task itself is disposed only once it has completed.
                if (_validationThreadExitingEvent != null)
                {
                    _validationThreadExitingEvent.Set();
                    if (_validationTask != null)
                    {
                        _validationTask.Wait(ConstantPool.ReadInt32(4228));
                    }

                    _validationThreadExitingEvent.Dispose();
                    _validationThreadExitingEvent = null;
                }

                if (_validationTask != null && _validationTask.IsCompleted)
                {
                    _validationTask.Dispose();
                    _validationTask = null;
                }

                // Each event and the font catalog are set to null after disposal, so a second call
                // skips them.
                if (_currentSectionLoadedEvent != null)
                {
                    _currentSectionLoadedEvent.Dispose();
                    _currentSectionLoadedEvent = null;
                }

                if (_statusMessageEvent != null)
                {
                    _statusMessageEvent.Dispose();
                    _statusMessageEvent = null;
                }

                if (_segoeUiIndices != null)
                {
                    _segoeUiIndices.Dispose();
                    _segoeUiIndices = null;
                }

                mediaPlayer.Dispose();
            }
        }

        public void Dispose()
        {
            // Runs the same release as OnClosed.
            disposeFields(true);
            GC.SuppressFinalize(this);
        }

        private void HandleUndoCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The newest record is popped, and the present state with the focused cell's caret
                // goes onto redo before restoring, so redo can return to it.
                UndoRecord record = _undoRecords.Pop();
                _redoRecords.Push(getUndoRecord(_lastFocusedCell));
                restoreUndoRecord(record);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException("The last change could not be undone.", ex), false, this);
            }

            e.Handled = true;
        }

        private void HandleRedoCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The reverse of undo; pushing straight onto _undoRecords leaves the redo stack
                // intact, unlike addUndoRecord.
                UndoRecord record = _redoRecords.Pop();
                _undoRecords.Push(getUndoRecord(_lastFocusedCell));
                restoreUndoRecord(record);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new CymevikException("The change could not be redone.", ex), false, this);
            }

            e.Handled = true;
        }

        private void HandleMediaPlayerFileChanged(object sender, App.Player.MediaChangedEventArgs e)
        {
            try
            {
                // The pane header is pool text plus the file name.
                DockingManager.SetHeader(mediaPlayer, string.Concat(StringPool.Get(18356), StringPool.Get(18375), Path.GetFileName(e.NewPath)));
                // The path moves to the front of _recentMedia, with any exact duplicate removed
                // first.
                _recentMedia.Remove(e.NewPath);
                _recentMedia.Insert(0, e.NewPath);
            }
            catch (Exception ex)
            {
                AppLogger.ReportElementError(StringPool.Get(18400), ex, this);
            }
        }

        private void HandleShowMediaPlayerChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking docks and activates the player pane; unchecking closes it.
                if (menuItem_ShowMediaPlayer.IsChecked)
                {
                    DockingManager.SetState(mediaPlayer, DockState.Dock);
                    dockingManager.ActivateWindow(mediaPlayer);
                }
                else
                {
                    dockingManager.CloseWindow(mediaPlayer);
                }

                e.Handled = true;
            }
            catch (Exception ex)
            {
                AppLogger.ReportElementError(StringPool.Get(18473), ex, this);
            }

            e.Handled = true;
        }

        private void HandleMediaPlayerWindowClosing(object sender, WindowClosingEventArgs e)
        {
            // Both close paths of the pane uncheck the menu item, keeping it in step.
            menuItem_ShowMediaPlayer.IsChecked = false;
        }

        private void HandleMediaPlayerCloseButtonClick(object sender, CloseButtonEventArgs e)
        {
            menuItem_ShowMediaPlayer.IsChecked = false;
        }

        private void runLicenseValidation()
        {
            try
            {
                // failedChecks counts failures in a row; a successful run sets it back to 0.
                int failedChecks = 0;
                Random random = new Random();

                // The loop stops when failedChecks reaches ConstantPool.ReadInt32(4292) or when the exit event is
                // set. WaitOne also serves as the pause between checks, and it returns true at
                // once when OnClosing or disposeFields sets the event. After more than ConstantPool.ReadInt32(4296)
                // failures in a row, the pause is the fixed ConstantPool.ReadInt32(4308). Before that it is a
                // random value from ConstantPool.ReadInt32(4300) to one less than ConstantPool.ReadInt32(4304), because Random.Next
                // excludes its upper bound.
                while (failedChecks < ConstantPool.ReadInt32(4292)
                       && !_validationThreadExitingEvent.WaitOne(failedChecks > ConstantPool.ReadInt32(4296) ? ConstantPool.ReadInt32(4308) : random.Next(ConstantPool.ReadInt32(4300), ConstantPool.ReadInt32(4304))))
                {
                    // isLicenseValid returns false only when its check throws, so only exceptions
                    // count as failures here; an invalid licence is dealt with inside it.
                    if (isLicenseValid())
                    {
                        failedChecks = 0;
                    }
                    else
                    {
                        failedChecks += 1;
                    }
                }

                // Failure is acted on only when the loop ended by count rather than through the
                // exit event, and the count reached the pool threshold.
                if (!_validationThreadExitingEvent.WaitOne(0) && failedChecks >= ConstantPool.ReadInt32(4316))
                {
                    AppLogger.DebugMasked(StringPool.Get(18651) + failedChecks, false);
                    Dispatcher.Invoke(new Action(onLicenseValidationFailed));
                }
            }
            catch (ThreadAbortException)
            {
            }
        }

        private void onLicenseValidationFailed()
        {
            // Passing false shows the plain error, offers to save and closes the window.
            handleLicenseCheckResult(false);
        }

        private void beginLoadCurrentSection()
        {
            loadCurrentSection(this);
        }

        private void checkForUpdates()
        {
            Process downloadProcess = null;

            try
            {
                // Compares the available version with this assembly's version; only a newer one
                // prompts, on the UI thread, to open the pool-named download target.
                Version availableVersion = getAvailableVersion();
                Version currentVersion = AssemblyName.GetAssemblyName(Assembly.GetExecutingAssembly().Location).Version;
                // An empty Version from a failed read has undefined build and revision parts, so
                // it is never greater than an assembly version and no prompt appears.
                if (availableVersion.CompareTo(currentVersion) > 0)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (MessageBox.Show(StringPool.Get(20778), StringPool.Get(20952), MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                        {
                            // The handle is kept in downloadProcess so finally can dispose it
                            // after Invoke returns.
                            downloadProcess = Process.Start(new ProcessStartInfo(StringPool.Get(20995)));
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                CymevikException wrapped = new CymevikException(StringPool.Get(18688), ex);
                AppLogger.DebugException(StringPool.Get(12201), wrapped);
            }
            finally
            {
                if (downloadProcess != null)
                {
                    downloadProcess.Dispose();
                }
            }
        }

        private void waitForCurrentSection()
        {
            // Blocks the caller until loadCurrentSection has set the event.
            _currentSectionLoadedEvent.WaitOne();
        }

        private object clearStatusMessage()
        {
            // Returns the empty text so it can run as a Func through Dispatcher.Invoke.
            string message = string.Empty;
            lbl_Status.Content = message;
            return message;
        }

        private void restoreShortcutExpansionSelection()
        {
            // A remembered index of 0 falls back to index ConstantPool.ReadInt32(4332).
            if (_selectedExpansionIndex != 0)
            {
                cb_ShortcutTextExpansions.SelectedIndex = _selectedExpansionIndex;
            }
            else
            {
                cb_ShortcutTextExpansions.SelectedIndex = ConstantPool.ReadInt32(4332);
            }

            cb_ShortcutTextExpansions.IsDropDownOpen = true;
        }

        /// <summary>
        /// Pairs a section's UI grid with the section it was built from; _grids holds one per
        /// document row.
        /// </summary>
        internal sealed class GridElement
        {
            public GridElement(SplashPanel grid, MusicSection section)
            {
                Grid = grid;
                Section = section;
            }

            public SplashPanel Grid { get; set; }

            public MusicSection Section { get; set; }
        }

        /// <summary>
        /// Keeps the sections as protobuf bytes. Sections is rebuilt from those bytes on every
        /// read, and is an empty array, not null, when none were given. SelectionStart and
        /// SelectionLength stay 0 when no cell is given.
        /// </summary>
        internal sealed class UndoRecord
        {
            private byte[] _sections;

            public UndoRecord(MusicSection[] sections = null, MusicCellTextBox cell = null, int cellIndex = -1)
            {
                // Sections are serialised at construction, so later edits to the live sections do
                // not reach the record.
                _sections = sections == null ? null : ProtoArrayConverter.ToBytes(sections);
                CellIndex = cellIndex;

                if (cell != null)
                {
                    SelectionStart = cell.SelectionStart;
                    SelectionLength = cell.SelectionLength;
                }
            }

            /// <summary>
            /// Position in _textCells of the cell to refocus on restore, or -1 for none.
            /// </summary>
            public int CellIndex { get; private set; }

            public int SelectionStart { get; private set; }

            public int SelectionLength { get; private set; }

            public MusicSection[] Sections
            {
                get
                {
                    if (_sections == null)
                    {
                        return new MusicSection[0];
                    }

                    using (MemoryStream stream = new MemoryStream(_sections))
                    {
                        return ProtoBuf.Serializer.Deserialize<MusicSection[]>(stream);
                    }
                }
            }

            /// <summary>
            /// Routed event data carrying a single string, OldText, set at construction.
            /// </summary>
            public sealed class OldTextEventArgs : RoutedEventArgs
            {
                public OldTextEventArgs(string oldText, RoutedEvent routedEvent) : base(routedEvent)
                {
                    OldText = oldText;
                }

                public string OldText { get; private set; }
            }

            /// <summary>
            /// Handler signature for events that carry OldTextEventArgs.
            /// </summary>
            public delegate void OldTextEventHandler(object sender, OldTextEventArgs e);
        }
    }
}
