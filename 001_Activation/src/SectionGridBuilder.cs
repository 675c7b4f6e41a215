/*
 * Builds WPF grids that show a MusicSection's two-dimensional cell array. CreateGrid adds one
 * auto-height row per section row and one star-width column per ColumnWidths entry. AddCells then
 * fills it with editable MusicCellTextBox or read-only CellSampleText elements, or AddLabels fills
 * it with CellLabel elements, each paired with a light-gray Border in the same slot.
 * GridBuildOptions carries the flags and handlers wired into editable cells, and the brush lookups
 * map a cell type to its focused or unfocused colour.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using CyteTro;
using Activation.Dialogs;
using RenneTo.MusicEditor.Core;
using RenneTo.MusicEditor.UI.Properties;

internal static class SectionGridBuilder
{
    private static readonly GridLength StarLength = new GridLength(1, GridUnitType.Star);
    /// <summary>
    /// Each brush is built once, during static initialization, from a colour in Settings.Default.
    /// </summary>
    private static readonly Brush NoteUnfocusedBrush = BrushFactory.CreateFrozen(Settings.Default.NoteUnfocused);
    private static readonly Brush NoteFocusedBrush = BrushFactory.CreateFrozen(Settings.Default.NoteFocused);
    private static readonly Brush TextUnfocusedBrush = BrushFactory.CreateFrozen(Settings.Default.TextUnfocused);
    private static readonly Brush TextFocusedBrush = BrushFactory.CreateFrozen(Settings.Default.TextFocused);
    private static readonly Brush LabelUnfocusedBrush = BrushFactory.CreateFrozen(Settings.Default.LabelUnfocused);
    private static readonly Brush LabelFocusedBrush = BrushFactory.CreateFrozen(Settings.Default.LabelFocused);
    private static readonly Brush BlankUnfocusedBrush = BrushFactory.CreateFrozen(Settings.Default.BlankUnfocused);
    private static readonly Brush BlankFocusedBrush = BrushFactory.CreateFrozen(Settings.Default.BlankFocused);
    /// <summary>
    /// Page breaks use black whether focused or not.
    /// </summary>
    private static readonly Brush PageBreakFocusedBrush = BrushFactory.CreateFrozen(Colors.Black);
    private static readonly Brush PageBreakUnfocusedBrush = BrushFactory.CreateFrozen(Colors.Black);
    /// <summary>
    /// Fallback for cell types the lookups do not list. Taking it from a new TextBox means the
    /// static initializer creates a WPF control, so the class must first be used on a thread that
    /// can create one, an STA thread.
    /// </summary>
    private static readonly Brush DefaultBrush = new TextBox().Background;

    internal static readonly Brush SpringGreenBrush = BrushFactory.CreateFrozen(Color.FromRgb(0, 255, 127));
    internal static readonly Brush IvoryBrush = BrushFactory.CreateFrozen(Color.FromRgb(255, 255, 240));
    /// <summary>
    /// Left and right 3, top and bottom 6.
    /// </summary>
    internal static readonly Thickness CellPadding = new Thickness(3, 6, 3, 6);
    private static readonly Thickness GridLineThickness = new Thickness(1);

    internal static readonly byte[] PublicKeyBlob = Encoding.ASCII.GetBytes("PUBLIC_KEY_BLOB_PLACEHOLDER");

    /// <summary>
    /// Blank and None share one brush, and any unlisted value gets DefaultBrush; GetUnfocusedBrush
    /// below uses the same mapping with the unfocused set.
    /// </summary>
    internal static Brush GetFocusedBrush(MusicCellType cellType)
    {
        switch (cellType)
        {
            case MusicCellType.Note:
                return NoteFocusedBrush;
            case MusicCellType.Text:
                return TextFocusedBrush;
            case MusicCellType.Label:
                return LabelFocusedBrush;
            case MusicCellType.Blank:
            case MusicCellType.None:
                return BlankFocusedBrush;
            case MusicCellType.PageBreak:
                return PageBreakFocusedBrush;
            default:
                return DefaultBrush;
        }
    }

    internal static Brush GetUnfocusedBrush(MusicCellType cellType)
    {
        switch (cellType)
        {
            case MusicCellType.Note:
                return NoteUnfocusedBrush;
            case MusicCellType.Text:
                return TextUnfocusedBrush;
            case MusicCellType.Label:
                return LabelUnfocusedBrush;
            case MusicCellType.Blank:
            case MusicCellType.None:
                return BlankUnfocusedBrush;
            case MusicCellType.PageBreak:
                return PageBreakUnfocusedBrush;
            default:
                return DefaultBrush;
        }
    }

    /// <summary>
    /// Editable grid: AddCells runs with readOnly false, so each cell becomes a MusicCellTextBox
    /// wired to the handlers in options, which must not be null.
    /// </summary>
    public static SplashPanel BuildGridWithOptions(this MusicSection section, GridBuildOptions options)
    {
        ArgumentGuard.NotNull<MusicSection>(section, StringTable.Get(-2074885856));

        var grid = CreateGrid(section);

        grid.AddCells(section.Section, false, options);

        return grid;
    }

    /// <summary>
    /// Display-only grid of CellLabel elements; showGridLines sets the Border visibility and no
    /// GridBuildOptions is involved.
    /// </summary>
    public static SplashPanel BuildGrid(this MusicSection section, bool showGridLines)
    {
        ArgumentGuard.NotNull<MusicSection>(section, StringTable.Get(-2074885856));

        var grid = CreateGrid(section);

        grid.AddLabels(section.Section, showGridLines);

        return grid;
    }

    /// <summary>
    /// Read-only variant: cells become CellSampleText, so of options only IsVisible is read, but
    /// options must still be non-null.
    /// </summary>
    public static Grid BuildGridElement(this MusicSection section, GridBuildOptions options)
    {
        ArgumentGuard.NotNull<MusicSection>(section, StringTable.Get(-2074885856));

        var grid = CreateGrid(section);

        grid.AddCells(section.Section, true, options);

        return grid;
    }

    /// <summary>
    /// Creates the empty panel with row and column definitions only; AddCells or AddLabels adds the
    /// children afterwards.
    /// </summary>
    private static SplashPanel CreateGrid(MusicSection section)
    {
        ArgumentGuard.NotNull<MusicSection>(section, StringTable.Get(-2074885856));

        var grid = new SplashPanel
        {
            Margin = new Thickness(0),
            ShowGridLines = false,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };

        for (var i = 0; i < section.RowCount; i++)
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        // Star widths are relative, so ColumnWidths of 1, 2, 1 give the middle column half the
        // grid and each side a quarter.
        foreach (var w in section.ColumnWidths)
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(w, GridUnitType.Star) });

        return grid;
    }

    /// <summary>
    /// Places one element and one Border per cell, taking dimension 0 as rows and dimension 1 as
    /// columns. options is read for every cell, including through IsVisible in read-only mode, so a
    /// null options throws NullReferenceException.
    /// </summary>
    private static void AddCells(this Grid grid, MusicCell[,] cells, bool readOnly, GridBuildOptions options)
    {
        ArgumentGuard.NotNull<Grid>(grid, StringTable.Get(-2074923891));
        ArgumentGuard.NotNull<MusicCell[,]>(cells, StringTable.Get(-2074923848));

        for (var i = 0; i < cells.GetLength(0); i++)
        {
            for (var j = 0; j < cells.GetLength(1); j++)
            {
                var mc = cells[i, j];

                UIElement cellElement;

                // Focus, lost-focus and click handlers are passed at construction; null handlers
                // from default options go through unchanged.
                if (!readOnly)
                    cellElement = new MusicCellTextBox(mc, options.GotFocusHandler(), options.LostFocusHandler(), options.ClickHandler());

                else
                    cellElement = new CellSampleText(mc);

                var textBox = readOnly ? null : (MusicCellTextBox)cellElement;

                if (textBox != null)
                {
                    textBox.SetOverwriting(options.ShowBorders());
                    textBox.AddTextChangedUndoRecord += options.UndoRecordHandler();

                    // Only Text cells get shortcut expansion, and only Note cells get auto-octave
                    // and navigation handling; other cell types keep just the undo and focus
                    // wiring.
                    switch (mc.CellType)
                    {
                        case MusicCellType.Text:
                            textBox.AddShortcutExpansionHandler(options.ShortcutExpansionHandler());

                            break;

                        case MusicCellType.Note:
                            textBox.AddAutoOctaveHandler(options.AutoOctaveHandler());
                            textBox.AddNavigationHandler(options.NoteBehavior());

                            break;
                    }
                }

                // Collapsed takes the line out of layout entirely instead of only hiding it.
                var gridLine = new Border
                {
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = GridLineThickness,
                    Visibility = options.IsVisible() ? Visibility.Visible : Visibility.Collapsed
                };

                Grid.SetRow(cellElement, i);
                Grid.SetColumn(cellElement, j);

                Grid.SetRow(gridLine, i);
                Grid.SetColumn(gridLine, j);

                // The Border is added after the cell, so it draws on top of it; with no Background
                // set, its interior is not hit-tested and clicks still reach the cell.
                grid.Children.Add(cellElement);
                grid.Children.Add(gridLine);
            }
        }
    }

    /// <summary>
    /// Same layout as AddCells but with CellLabel elements and no handlers.
    /// </summary>
    private static void AddLabels(this Grid grid, MusicCell[,] cells, bool showGridLines)
    {
        ArgumentGuard.NotNull<Grid>(grid, StringTable.Get(-2074923891));
        ArgumentGuard.NotNull<MusicCell[,]>(cells, StringTable.Get(-2074923848));

        for (var i = 0; i < cells.GetLength(0); i++)
        {
            for (var j = 0; j < cells.GetLength(1); j++)
            {
                var label = new CellLabel(cells[i, j]);

                var gridLine = new Border
                {
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = GridLineThickness,
                    Visibility = showGridLines ? Visibility.Visible : Visibility.Collapsed
                };

                Grid.SetRow(label, i);
                Grid.SetColumn(label, j);

                Grid.SetRow(gridLine, i);
                Grid.SetColumn(gridLine, j);

                grid.Children.Add(label);
                grid.Children.Add(gridLine);
            }
        }
    }

    /// <summary>
    /// Base64-decodes the input, then XORs each byte of the second half with the byte at the same
    /// index in the first half and reads the result as UTF-8. With 4 decoded bytes b0 b1 b2 b3 the
    /// output is b2^b0, b3^b1; with 5 bytes Skip(2) keeps b2 b3 b4, so b2 serves both as data and
    /// as key. Invalid Base64 throws FormatException.
    /// </summary>
    internal static string DecodeString(string encoded)
    {
        byte[] bytes = Convert.FromBase64String(encoded);

        return Encoding.UTF8.GetString(bytes.Skip(bytes.Length / 2).Select((byte b, int i) => (byte)(b ^ bytes[i])).ToArray());
    }

    /// <summary>
    /// The lambda ignores its argument and uses target, the same element ReplaceAdorner passes in.
    /// </summary>
    internal static void ToggleAdorner(this UIElement target, bool show)
    {
        ReplaceAdorner(target, show, x => new HighlightAdorner(target));
    }

    /// <summary>
    /// Returns without change when the element has no adorner layer, for example with no
    /// AdornerDecorator above it. RemoveAdorners runs on every call before the show check, and only
    /// a true show adds a new adorner after it.
    /// </summary>
    private static void ReplaceAdorner<T>(UIElement element, bool show, Func<UIElement, T> createAdorner) where T : Adorner
    {
        AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(element);

        if (adornerLayer == null)
            return;

        adornerLayer.RemoveAdorners(element);

        if (show)
            adornerLayer.Add(createAdorner(element));
    }

    /// <summary>
    /// Settings bag for AddCells whose setters are private and called only from the constructor.
    /// Defaults are borders off, grid lines visible and every handler null.
    /// </summary>
    public sealed class GridBuildOptions
    {
        private bool showBorders;
        private bool isVisible;
        private RoutedEventHandler gotFocusHandler;
        private RoutedEventHandler lostFocusHandler;
        private RoutedEventHandler clickHandler;
        private CellTextCommand.CellChangedHandler undoRecordHandler;
        private AutoOctaveRoutedEventHandler autoOctaveHandler;
        private ShortcutTextExpansionRoutedEventHandler shortcutExpansionHandler;
        private NoteAction noteBehavior;

        public GridBuildOptions(bool showBorders = false, bool isVisible = true, RoutedEventHandler gotFocusHandler = null, RoutedEventHandler lostFocusHandler = null, RoutedEventHandler clickHandler = null, CellTextCommand.CellChangedHandler undoRecordHandler = null, AutoOctaveRoutedEventHandler autoOctaveHandler = null, ShortcutTextExpansionRoutedEventHandler shortcutExpansionHandler = null, NoteAction noteBehavior = null)
        {
            SetShowBorders(showBorders);
            SetIsVisible(isVisible);
            SetGotFocusHandler(gotFocusHandler);
            SetLostFocusHandler(lostFocusHandler);
            SetClickHandler(clickHandler);
            SetUndoRecordHandler(undoRecordHandler);
            SetAutoOctaveHandler(autoOctaveHandler);
            SetShortcutExpansionHandler(shortcutExpansionHandler);
            SetNoteBehavior(noteBehavior);
        }

        public bool ShowBorders() => showBorders;

        private void SetShowBorders(bool value) => showBorders = value;

        public bool IsVisible() => isVisible;

        private void SetIsVisible(bool value) => isVisible = value;

        public RoutedEventHandler GotFocusHandler() => gotFocusHandler;

        private void SetGotFocusHandler(RoutedEventHandler value) => gotFocusHandler = value;

        public RoutedEventHandler LostFocusHandler() => lostFocusHandler;

        private void SetLostFocusHandler(RoutedEventHandler value) => lostFocusHandler = value;

        public RoutedEventHandler ClickHandler() => clickHandler;

        private void SetClickHandler(RoutedEventHandler value) => clickHandler = value;

        public CellTextCommand.CellChangedHandler UndoRecordHandler() => undoRecordHandler;

        private void SetUndoRecordHandler(CellTextCommand.CellChangedHandler value) => undoRecordHandler = value;

        public AutoOctaveRoutedEventHandler AutoOctaveHandler() => autoOctaveHandler;

        private void SetAutoOctaveHandler(AutoOctaveRoutedEventHandler value) => autoOctaveHandler = value;

        public ShortcutTextExpansionRoutedEventHandler ShortcutExpansionHandler() => shortcutExpansionHandler;

        private void SetShortcutExpansionHandler(ShortcutTextExpansionRoutedEventHandler value) => shortcutExpansionHandler = value;

        public NoteAction NoteBehavior() => noteBehavior;

        private void SetNoteBehavior(NoteAction value) => noteBehavior = value;
    }
}
