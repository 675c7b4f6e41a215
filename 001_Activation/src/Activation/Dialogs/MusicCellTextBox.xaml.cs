/*
 * A WPF text box that shows and edits one MusicCell of a music grid, and keeps the cell's text,
 * colour, alignment, bold and underline flags in step with the box. The constructor and
 * UpdateFromCell copy cell values into the box. Property-changed callbacks for Foreground,
 * HorizontalContentAlignment, Underline and DoubleUnderline then write box values back into the
 * same cell, and OnTextChanged copies every text change into Cell.Text. Key handlers filter typing
 * in Note cells, move focus at the text edges, and raise bubbling routed events (auto tab, undo
 * record, auto octave, shortcut expansion) plus a plain navigation delegate for a parent to
 * handle. The suppressTextProcessing flag and the highlighted flag, set through ActivateHighlight,
 * change how text edits and keys are treated.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using RenneTo.MusicEditor.Core;
using TextContext = CyteTro.MainWindow;

namespace Activation.Dialogs
{
    internal sealed partial class MusicCellTextBox : TextBox, ICellView
    {
        /// <summary>
        /// Background brushes for this cell type, taken from SectionGridBuilder when the box is
        /// built; UpdateBrushes picks between them and defaultBackground.
        /// </summary>
        private readonly Brush focusedBrush;
        private readonly Brush unfocusedBrush;
        /// <summary>
        /// The background the box had from its markup, read before a PageBreak cell replaces it, so
        /// UpdateBrushes can fall back to it when cell brushes are turned off.
        /// </summary>
        private readonly Brush defaultBackground;
        /// <summary>
        /// normalBrush and activeBrush are only assigned in UpdateBrushes; focus and highlight
        /// changes read them to pick the background.
        /// </summary>
        private Brush normalBrush;
        private Brush activeBrush;
        /// <summary>
        /// While true, OnTextChanged skips Note cleanup and shortcut expansion but still copies
        /// Text into Cell.Text; SetTextSilently and ReplaceSelection raise it around their own
        /// writes.
        /// </summary>
        private bool suppressTextProcessing;
        /// <summary>
        /// When true, OnPropertyChanged stops raising the undo record event for Text changes.
        /// </summary>
        private bool suppressUndoRecord;
        /// <summary>
        /// Set by an unshifted left click so that OnGotFocus keeps the clicked caret instead of
        /// selecting all; TransformSelection also reads it for an empty cell.
        /// </summary>
        private bool selectedByMouse;
        /// <summary>
        /// Set by ActivateHighlight: key filtering is skipped, lost focus keeps the highlight
        /// brush, and TransformSelection works on the whole text.
        /// </summary>
        private bool highlighted;
        /// <summary>
        /// Recorded on every key press so that OnTextChanged does not expand a shortcut when
        /// Backspace or Delete leaves one character.
        /// </summary>
        private bool deleting;
        /// <summary>
        /// When true, the note letters in OnKeyDown raise AutoOctaveEvent instead of being
        /// inserted.
        /// </summary>
        private bool overwriting;
        /// <summary>
        /// Changing SelectedEnd shows or hides an adorner through SectionGridBuilder.ToggleAdorner.
        /// </summary>
        public static readonly DependencyProperty SelectedEndProperty = DependencyProperty.Register(StringTable.Get(-2074878974), typeof(bool), typeof(MusicCellTextBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender) { PropertyChangedCallback = new PropertyChangedCallback(ApplyEditFlag) });
        /// <summary>
        /// Underline and DoubleUnderline write their values into the cell through their callbacks
        /// and exclude each other, because setting one to true clears the other.
        /// </summary>
        public static readonly DependencyProperty UnderlineProperty = DependencyProperty.Register(StringTable.Get(-2074878735), typeof(bool), typeof(MusicCellTextBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender) { PropertyChangedCallback = new PropertyChangedCallback(ApplyUnderline) });
        public static readonly DependencyProperty DoubleUnderlineProperty = DependencyProperty.Register(StringTable.Get(-2074878751), typeof(bool), typeof(MusicCellTextBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender) { PropertyChangedCallback = new PropertyChangedCallback(ApplyDoubleUnderline) });
        /// <summary>
        /// Bubbling event raised by RaiseAutoTab, which fires only when the cell allows auto tab
        /// and holds exactly one character.
        /// </summary>
        public static readonly RoutedEvent AutoTabEvent = EventManager.RegisterRoutedEvent(StringTable.Get(-2074878924), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MusicCellTextBox));
        /// <summary>
        /// Carries old and new text as a StringPairEventArgs so a parent can record an undo step.
        /// </summary>
        public static readonly RoutedEvent TextChangedUndoRecordEvent = EventManager.RegisterRoutedEvent(StringTable.Get(-2074878942), RoutingStrategy.Bubble, typeof(CellTextCommand.CellChangedHandler), typeof(MusicCellTextBox));
        /// <summary>
        /// Carries the pressed note letter when overwriting is on.
        /// </summary>
        public static readonly RoutedEvent AutoOctaveEvent = EventManager.RegisterRoutedEvent(StringTable.Get(-2074878015), RoutingStrategy.Bubble, typeof(RenneTo.MusicEditor.Core.AutoOctaveRoutedEventHandler), typeof(MusicCellTextBox));
        /// <summary>
        /// Carries the cell text, raised through the dispatcher after a Text cell reaches one typed
        /// character.
        /// </summary>
        public static readonly RoutedEvent ShortcutTextExpansionEvent = EventManager.RegisterRoutedEvent(StringTable.Get(-2074877966), RoutingStrategy.Bubble, typeof(RenneTo.MusicEditor.Core.ShortcutTextExpansionRoutedEventHandler), typeof(MusicCellTextBox));
        /// <summary>
        /// A double underline: the font's underline and a second line 2 pixels below it. The
        /// printed page (MusicPageVisual) draws it the same way.
        /// </summary>
        internal static readonly TextDecorationCollection DoubleUnderlineDecorations = new TextDecorationCollection
        {
            System.Windows.TextDecorations.Underline[0],
            new TextDecoration(TextDecorationLocation.Underline, null, 2, TextDecorationUnit.Pixel, TextDecorationUnit.FontRecommended)
        };
        /// <summary>
        /// A plain multicast delegate, not a routed event; it is changed only through the
        /// compare-exchange loops below and read once per call in RaiseNavigation.
        /// </summary>
        private NoteAction navigationHandler;
        /// <summary>
        /// Cached ancestor window; a null lookup is not cached, so the search runs again on the
        /// next call.
        /// </summary>
        private TextContext textContext;
        /// <summary>
        /// Tracks the drag highlight so SetDragHighlight only repaints when the state really
        /// changes.
        /// </summary>
        private bool dragHighlight;

        /// <summary>
        /// Freezing lets the shared decoration collection be used by every box. The metadata
        /// overrides make Foreground and HorizontalContentAlignment changes, including those made
        /// in the constructor, write back into Cell.
        /// </summary>
        static MusicCellTextBox()
        {
            DoubleUnderlineDecorations.Freeze();
            Control.ForegroundProperty.OverrideMetadata(typeof(MusicCellTextBox), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnForegroundChanged)));
            Control.HorizontalContentAlignmentProperty.OverrideMetadata(typeof(MusicCellTextBox), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnHorizontalContentAlignmentChanged)));
        }

        /// <summary>
        /// A null cell leaves CellType at None with no brushes, handlers or paste hook;
        /// OnPreviewMouseLeftButtonDown then swallows left clicks on such a box.
        /// </summary>
        public MusicCellTextBox(MusicCell cell, RoutedEventHandler gotFocusHandler, RoutedEventHandler lostFocusHandler, RoutedEventHandler autoTabHandler)
        {
            InitializeComponent();
            CellType = MusicCellType.None;
            if (cell == null)
            {
                return;
            }
            Cell = cell;
            CellType = cell.CellType;
            // Read before the PageBreak branch below assigns its own background.
            defaultBackground = Background;
            DataObject.AddPastingHandler(this, new DataObjectPastingEventHandler(OnPasting));
            // Blank cells never show the cell's text.
            if (CellType != MusicCellType.Blank)
            {
                Text = cell.Text;
            }
            if (cell.AllowMultiline)
            {
                TextWrapping = TextWrapping.Wrap;
                AcceptsReturn = true;
            }
            focusedBrush = SectionGridBuilder.GetFocusedBrush(CellType);
            unfocusedBrush = SectionGridBuilder.GetUnfocusedBrush(CellType);
            // The alignment override callback writes this value straight back into Cell.Alignment;
            // the Foreground assignments below do the same for FontColor when the brush is a
            // SolidColorBrush.
            HorizontalContentAlignment = cell.Alignment;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            Margin = new Thickness(0d);
            Padding = SectionGridBuilder.CellPadding;
            BorderThickness = new Thickness(0d);
            if (CellType != MusicCellType.PageBreak)
            {
                Foreground = (Brush)BrushFactory.CreateFrozen(cell.FontColor);
            }
            else
            {
                Foreground = (Brush)BrushFactory.CreateFrozen(Colors.White);
                Background = unfocusedBrush;
            }
            if (cell.Bold)
            {
                FontWeight = FontWeights.Bold;
            }
            // Label, Blank and PageBreak cells are read-only; of these, only Blank stays reachable
            // with Tab.
            if (CellType == MusicCellType.Label || CellType == MusicCellType.Blank || CellType == MusicCellType.PageBreak)
            {
                IsReadOnly = true;
                IsTabStop = CellType == MusicCellType.Blank;
            }
            if (CellType == MusicCellType.Label)
            {
                ToolTip = new TextBlock { Text = StringTable.Get(-2074878050) };
            }
            // Example with both cell flags true: Underline=true sets Cell.Underline, then
            // DoubleUnderline=true sets Cell.DoubleUnderline and resets Underline to false, whose
            // callback clears Cell.Underline, so only the double underline remains. A false flag
            // equals the default and raises no callback.
            Underline = cell.Underline;
            DoubleUnderline = cell.DoubleUnderline;
            if (gotFocusHandler != null)
            {
                GotFocus += gotFocusHandler;
            }
            if (lostFocusHandler != null)
            {
                LostFocus += lostFocusHandler;
            }
            if (autoTabHandler != null)
            {
                AutoTab += autoTabHandler;
            }
        }

        /// <summary>
        /// Read in OnKeyDown to choose between inserting a note letter and raising AutoOctaveEvent.
        /// </summary>
        internal bool GetOverwriting()
        {
            return overwriting;
        }

        internal void SetOverwriting(bool value)
        {
            overwriting = value;
        }

        public bool SelectedEnd
        {
            get
            {
                return (bool)GetValue(SelectedEndProperty);
            }
            set
            {
                SetValue(SelectedEndProperty, value);
            }
        }

        public bool Underline
        {
            get
            {
                return (bool)GetValue(UnderlineProperty);
            }
            set
            {
                SetValue(UnderlineProperty, value);
            }
        }

        public bool DoubleUnderline
        {
            get
            {
                return (bool)GetValue(DoubleUnderlineProperty);
            }
            set
            {
                SetValue(DoubleUnderlineProperty, value);
            }
        }

        public event RoutedEventHandler AutoTab
        {
            add
            {
                AddHandler(AutoTabEvent, value);
            }
            remove
            {
                RemoveHandler(AutoTabEvent, value);
            }
        }

        public event CellTextCommand.CellChangedHandler AddTextChangedUndoRecord
        {
            add
            {
                AddHandler(TextChangedUndoRecordEvent, value);
            }
            remove
            {
                RemoveHandler(TextChangedUndoRecordEvent, value);
            }
        }

        public void AddAutoOctaveHandler(RenneTo.MusicEditor.Core.AutoOctaveRoutedEventHandler handler)
        {
            AddHandler(AutoOctaveEvent, handler);
        }

        public void RemoveAutoOctaveHandler(RenneTo.MusicEditor.Core.AutoOctaveRoutedEventHandler handler)
        {
            RemoveHandler(AutoOctaveEvent, handler);
        }

        public void AddShortcutExpansionHandler(RenneTo.MusicEditor.Core.ShortcutTextExpansionRoutedEventHandler handler)
        {
            AddHandler(ShortcutTextExpansionEvent, handler);
        }

        public void RemoveShortcutExpansionHandler(RenneTo.MusicEditor.Core.ShortcutTextExpansionRoutedEventHandler handler)
        {
            RemoveHandler(ShortcutTextExpansionEvent, handler);
        }

        /// <summary>
        /// Lock-free add: it combines the new handler with the value it read, and retries if
        /// another thread changed the field before CompareExchange could swap it.
        /// </summary>
        public void AddNavigationHandler(NoteAction handler)
        {
            NoteAction current = navigationHandler;
            NoteAction previous;
            do
            {
                previous = current;
                NoteAction combined = (NoteAction)Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange<NoteAction>(ref navigationHandler, combined, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Same retry loop as AddNavigationHandler; removing a handler that is not in the list
        /// leaves the delegate as it was.
        /// </summary>
        public void RemoveNavigationHandler(NoteAction handler)
        {
            NoteAction current = navigationHandler;
            NoteAction previous;
            do
            {
                previous = current;
                NoteAction remaining = (NoteAction)Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange<NoteAction>(ref navigationHandler, remaining, previous);
            }
            while (current != previous);
        }

        public MusicCell Cell { get; private set; }

        public MusicCellType CellType { get; private set; }

        /// <summary>
        /// Setting true clears the DoubleUnderline property when the cell already has a double
        /// underline; that callback then writes false into Cell.DoubleUnderline.
        /// </summary>
        private bool CellUnderline
        {
            get
            {
                return Cell.Underline;
            }
            set
            {
                Cell.Underline = value;
                if (value && Cell.DoubleUnderline)
                {
                    DoubleUnderline = false;
                }
            }
        }

        /// <summary>
        /// Mirror of CellUnderline: a true double underline clears the single Underline property,
        /// and through it Cell.Underline.
        /// </summary>
        private bool CellDoubleUnderline
        {
            get
            {
                return Cell.DoubleUnderline;
            }
            set
            {
                Cell.DoubleUnderline = value;
                if (value && Cell.Underline)
                {
                    Underline = false;
                }
            }
        }

        /// <summary>
        /// Looks up the enclosing window lazily, because the box may not yet be in the visual tree
        /// when it is built.
        /// </summary>
        private TextContext GetTextContext()
        {
            if (textContext == null)
            {
                textContext = VisualTreeUtils.FindAncestor<TextContext>(this);
            }
            return textContext;
        }

        public bool GetDragHighlight()
        {
            return dragHighlight;
        }

        /// <summary>
        /// Turning the drag highlight off restores focusedBrush when highlighted and otherwise
        /// normalBrush, not activeBrush, even if the box has focus.
        /// </summary>
        public void SetDragHighlight(bool value)
        {
            if (value != dragHighlight)
            {
                dragHighlight = value;
                if (value)
                {
                    Background = Brushes.LightBlue;
                    return;
                }
                Background = highlighted ? focusedBrush : normalBrush;
            }
        }

        /// <summary>
        /// Copies a cell of the same type into this box's own Cell through UpdateVisualFromCell,
        /// then refreshes the box. A different type throws.
        /// </summary>
        internal void UpdateFromCell(MusicCell cell)
        {
            if (cell.CellType != CellType)
            {
                throw new ArgumentException(StringTable.Get(-2074878028), StringTable.Get(-2074878143));
            }
            Cell.UpdateVisualFromCell(cell);
            // Multiline is only ever switched on here, never off.
            if (cell.AllowMultiline)
            {
                TextWrapping = TextWrapping.Wrap;
                AcceptsReturn = true;
            }
            if (CellType != MusicCellType.Blank)
            {
                // The silent write skips Note cleanup, but OnPropertyChanged still raises the undo
                // record event for Text and Note cells.
                SetTextSilently(cell.Text);
            }
            if (CellType != MusicCellType.PageBreak)
            {
                // The property assignments below write their values into Cell again through the
                // override and underline callbacks.
                Foreground = (Brush)BrushFactory.CreateFrozen(cell.FontColor);
            }
            FontWeight = cell.Bold ? FontWeights.Bold : FontWeights.Normal;
            HorizontalContentAlignment = cell.Alignment;
            Underline = cell.Underline;
            DoubleUnderline = cell.DoubleUnderline;
        }

        /// <summary>
        /// PageBreak cells always keep their cell brushes. Otherwise the flag chooses between the
        /// cell-type brushes and the markup background.
        /// </summary>
        internal void UpdateBrushes(bool useCellBrushes)
        {
            if (useCellBrushes || CellType == MusicCellType.PageBreak)
            {
                activeBrush = focusedBrush;
                normalBrush = unfocusedBrush;
            }
            else
            {
                activeBrush = defaultBackground;
                normalBrush = defaultBackground;
            }
            // A highlighted box shows focusedBrush, not activeBrush, whichever set was chosen.
            Background = highlighted ? focusedBrush : normalBrush;
        }

        /// <summary>
        /// Static paste hook for each box. When the clipboard holds the format named by the string
        /// table and the window is found, the text paste is cancelled and the window pastes
        /// instead. Otherwise it cancels pastes with no string data, and for Note cells it cancels
        /// any string that NamePattern matches. Errors are logged and not rethrown.
        /// </summary>
        private static void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                MusicCellTextBox box = sender as MusicCellTextBox;
                if (box == null)
                {
                    return;
                }
                if (e.DataObject.GetDataPresent(StringTable.Get(-2074870359)))
                {
                    if (box.GetTextContext() != null)
                    {
                        e.CancelCommand();
                        box.GetTextContext().PasteFromClipboard();
                    }
                }
                else
                {
                    bool isNote = box.CellType == MusicCellType.Note;
                    if (!e.DataObject.GetDataPresent(typeof(string)) || (isNote && AppData.NamePattern.IsMatch((string)e.DataObject.GetData(typeof(string)))))
                    {
                        e.CancelCommand();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportException(new TrackedException(StringTable.Get(-2074878084), ex));
            }
        }

        /// <summary>
        /// Raises the undo record before the base call for Text and Note cells only; Label edits
        /// raise their own record in OnMouseDoubleClick.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!suppressUndoRecord && e.Property == TextBox.TextProperty)
            {
                if (CellType == MusicCellType.Text || CellType == MusicCellType.Note)
                {
                    RaiseTextChangedUndoRecord(e.OldValue.ToString(), e.NewValue.ToString());
                }
            }
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Keyboard focus selects all text so typing replaces it; a mouse click keeps its caret,
        /// and PageBreak cells are never selected.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            try
            {
                if (!selectedByMouse && CellType != MusicCellType.PageBreak)
                {
                    SelectAll();
                }
                Background = activeBrush;
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074878185), ex), false, this);
            }
            base.OnGotFocus(e);
        }

        /// <summary>
        /// A highlighted box keeps its background and its mouse flag when focus leaves.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            try
            {
                if (!highlighted)
                {
                    selectedByMouse = false;
                    Background = normalBrush;
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074878174), ex), false, this);
            }
            base.OnLostFocus(e);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (CellType == MusicCellType.None)
            {
                e.Handled = true;
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        /// <summary>
        /// A Shift+click extends a selection, so it does not count as a mouse selection.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                if (!EnumsNET.FlagEnums.HasAllFlags<ModifierKeys>(Keyboard.Modifiers, ModifierKeys.Shift))
                {
                    selectedByMouse = true;
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074878211), ex), false, this);
            }
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Label cells are read-only, so a left double-click edits them through a dialog prefilled
        /// with the current text. OK raises the undo record by hand, because OnPropertyChanged only
        /// does so for Text and Note cells. Select(0, 0) collapses the selection that the
        /// double-click made.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && CellType == MusicCellType.Label)
            {
                InputDialog2 dialog = new InputDialog2(VisualTreeUtils.FindAncestor<Window>(this), StringTable.Get(-2074878328), StringTable.Get(-2074878277), Text);
                dialog.SetFontFamily(FontFamily);
                dialog.SetQuestionVisible(false);
                dialog.SetFontSize(FontSize);
                dialog.SetButtonStyle(FindResource(StringTable.Get(-2074878304)) as Style);
                bool? result = dialog.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    RaiseTextChangedUndoRecord(Text, dialog.GetAnswer());
                    Text = dialog.GetAnswer();
                }
                Select(0, 0);
                e.Handled = true;
            }
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Runs before the text box handles the key, so keys marked handled here are never typed.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            try
            {
                // Recorded before the highlighted early return, so OnTextChanged sees it on every
                // key.
                deleting = e.Key == Key.Back || e.Key == Key.Delete;
                if (highlighted)
                {
                    // A highlighted box skips all focus moves and Note key filtering.
                    base.OnPreviewKeyDown(e);
                    return;
                }
                switch (e.Key)
                {
                    // Tab always moves focus, whatever the cell type; Shift reverses the
                    // direction.
                    case Key.Tab:
                        e.Handled = true;
                        MoveFocus(new TraversalRequest(EnumsNET.FlagEnums.HasAllFlags<ModifierKeys>(Keyboard.Modifiers, ModifierKeys.Shift) ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next));
                        break;
                    // Only Note cells handle Space here; it is inserted and may trigger auto tab.
                    // Other cell types type it normally.
                    case Key.Space:
                        if (CellType == MusicCellType.Note)
                        {
                            InsertKeyText(e.Key);
                            e.Handled = true;
                            RaiseAutoTab();
                        }
                        break;
                    // Left at position 0 and Right at the end leave the cell, but only with no
                    // modifiers. The check reads SelectionStart alone, so a select-all starting at
                    // 0 also leaves on Left.
                    case Key.Left:
                        if (SelectionStart == 0 && Keyboard.Modifiers == ModifierKeys.None)
                        {
                            e.Handled = true;
                            MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                        }
                        break;
                    case Key.Right:
                        if (SelectionStart == Text.Length && Keyboard.Modifiers == ModifierKeys.None)
                        {
                            e.Handled = true;
                            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                        break;
                    default:
                        e.Handled = false;
                        break;
                }
                // For Note cells with no modifiers, the listed letters and symbols are swallowed.
                // The note letters D, G, M, N, P, R and S are not listed and reach OnKeyDown,
                // which inserts them.
                if (!e.Handled && CellType == MusicCellType.Note && Keyboard.Modifiers == ModifierKeys.None)
                {
                    switch (e.Key)
                    {
                        case Key.A:
                        case Key.B:
                        case Key.C:
                        case Key.E:
                        case Key.F:
                        case Key.H:
                        case Key.I:
                        case Key.J:
                        case Key.K:
                        case Key.L:
                        case Key.O:
                        case Key.Q:
                        case Key.T:
                        case Key.U:
                        case Key.V:
                        case Key.W:
                        case Key.X:
                        case Key.Y:
                        case Key.Z:
                        case Key.Multiply:
                        case Key.Add:
                        case Key.Subtract:
                        case Key.Divide:
                        case Key.Oem1:
                        case Key.OemPlus:
                        case Key.Oem2:
                        case Key.Oem3:
                        case Key.Oem4:
                        case Key.Oem5:
                        case Key.Oem6:
                        case Key.Oem7:
                            e.Handled = true;
                            break;
                        // In an empty cell a digit raises navigation with its value minus one: D2
                        // gives 1 and D9 gives 8. In a non-empty cell D2 and D3 pass on, while D4
                        // to D9 are swallowed.
                        case Key.D2:
                        case Key.D3:
                        case Key.D4:
                        case Key.D5:
                        case Key.D6:
                        case Key.D7:
                        case Key.D8:
                        case Key.D9:
                            if (string.IsNullOrEmpty(Text))
                            {
                                e.Handled = true;
                                RaiseNavigation(e.Key - Key.D1);
                            }
                            else
                            {
                                e.Handled = e.Key > Key.D3;
                            }
                            break;
                        case Key.NumPad2:
                        case Key.NumPad3:
                        case Key.NumPad4:
                        case Key.NumPad5:
                        case Key.NumPad6:
                        case Key.NumPad7:
                        case Key.NumPad8:
                        case Key.NumPad9:
                            // The number pad follows the same rule as the digit row, but only
                            // while Num Lock is on.
                            if (Console.NumberLock)
                            {
                                if (string.IsNullOrEmpty(Text))
                                {
                                    e.Handled = true;
                                    RaiseNavigation(e.Key - Key.NumPad1);
                                }
                                else
                                {
                                    e.Handled = e.Key > Key.NumPad3;
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074878390), ex), false, this);
            }
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Handles keys that reach the text box unhandled after the preview pass.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                // Ctrl+Shift with period shifts selected Note characters up, and with comma shifts
                // them down.
                if (CellType == MusicCellType.Note && (e.Key == Key.OemComma || e.Key == Key.OemPeriod) && EnumsNET.FlagEnums.HasAllFlags<ModifierKeys>(Keyboard.Modifiers, ModifierKeys.Control | ModifierKeys.Shift))
                {
                    HandleCaseShiftKey(e);
                }
                else
                {
                    // A highlighted box, or any Ctrl combination, returns before base.OnKeyDown
                    // runs.
                    if (highlighted || EnumsNET.FlagEnums.HasAllFlags<ModifierKeys>(Keyboard.Modifiers, ModifierKeys.Control))
                    {
                        return;
                    }
                    if (CellType == MusicCellType.Note)
                    {
                        bool autoTab = false;
                        switch (e.Key)
                        {
                            // Digits 0 to 3 re-map the character before the caret, or the
                            // selection, in place.
                            case Key.D0:
                            case Key.D1:
                            case Key.D2:
                            case Key.D3:
                            case Key.NumPad0:
                            case Key.NumPad1:
                            case Key.NumPad2:
                            case Key.NumPad3:
                                ApplyShiftedKey(e);
                                break;
                            case Key.D:
                            case Key.G:
                            case Key.M:
                            case Key.N:
                            case Key.P:
                            case Key.R:
                            case Key.S:
                                autoTab = true;
                                e.Handled = true;
                                // The key name gives the single uppercase letter, for example
                                // Key.G gives "G".
                                string noteText = e.Key.ToString();
                                if (GetOverwriting())
                                {
                                    RaiseAutoOctave(noteText);
                                }
                                else
                                {
                                    ReplaceSelection(noteText, true);
                                }
                                break;
                            case Key.Space:
                            case Key.OemComma:
                            case Key.OemMinus:
                                autoTab = true;
                                e.Handled = true;
                                InsertKeyText(e.Key);
                                break;
                        }
                        // RaiseAutoTab checks the length itself, so focus only moves on once the
                        // cell holds exactly one character.
                        if (autoTab)
                        {
                            RaiseAutoTab();
                        }
                    }
                    else if (CellType == MusicCellType.Text)
                    {
                        // F4 in a Text cell cycles the selected characters through their CycleChar
                        // groups.
                        if (e.Key == Key.F4)
                        {
                            ToggleSelectionCase(e);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074878363), ex), false, this);
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Every change ends with Cell.Text taking the box's text, even during a silent write. Only
        /// unsuppressed edits get Note cleanup or shortcut expansion.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            try
            {
                if (Cell != null)
                {
                    if (!suppressTextProcessing)
                    {
                        if (CellType == MusicCellType.Note)
                        {
                            // Example: the text "abc" with the caret at 3 loses one NamePattern
                            // match and becomes two characters, so the caret moves to 3 - (3 - 2)
                            // = 2. Math.Max keeps it from going below 0.
                            int caret = SelectionStart;
                            int oldLength = Text.Length;
                            string cleaned = AppData.NamePattern.Replace(Text, string.Empty);
                            // The silent write causes a nested OnTextChanged that only stores the
                            // cleaned text into the cell.
                            SetTextSilently(new string(cleaned.Select(c => MapToUpperCase(c)).ToArray()));
                            caret = Math.Max(caret - (oldLength - Text.Length), 0);
                            Select(caret, 0);
                        }
                        else if (CellType == MusicCellType.Text && Text.Length == 1 && !deleting)
                        {
                            // Deferred through the dispatcher so the current edit finishes first;
                            // ExpandShortcut reads Text when it runs, not when it is queued.
                            Dispatcher.BeginInvoke(new Action(ExpandShortcut), new object[0]);
                        }
                    }
                    Cell.Text = Text;
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074878416), ex), false, this);
            }
            base.OnTextChanged(e);
        }

        /// <summary>
        /// Each of the four drag callbacks hands the event to the window's shared static handler
        /// and does not call the base method.
        /// </summary>
        protected override void OnPreviewDragEnter(DragEventArgs e)
        {
            try
            {
                TextContext.initDragEventHandler(e);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926645), ex), false, this);
            }
        }

        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            try
            {
                TextContext.initDragEventHandler(e);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926618), ex), false, this);
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            try
            {
                TextContext.initDragEventHandler(e);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926671), ex), false, this);
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            try
            {
                TextContext.initDragEventHandler(e);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926772), ex), false, this);
            }
        }

        /// <summary>
        /// Only a dropped path with an enclosing window is taken; otherwise the event stays
        /// unhandled. Loading is queued so that it runs after the drop event has returned.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            try
            {
                string payload = TextContext.droppedFilePath(e);
                if (string.IsNullOrEmpty(payload))
                {
                    return;
                }
                TextContext context = VisualTreeUtils.FindAncestor<TextContext>(this);
                if (context == null)
                {
                    return;
                }
                e.Handled = true;
                Dispatcher.BeginInvoke(new Action(() => context.LoadDocument(payload)), new object[0]);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926745), ex), false, this);
            }
        }

        /// <summary>
        /// The virtual-key code modulo 4 gives the slot: VK '2' is 0x32 and VK NumPad2 is 0x62, so
        /// both give 2.
        /// </summary>
        internal void ApplyShiftedKey(KeyEventArgs e)
        {
            try
            {
                int shift = KeyInterop.VirtualKeyFromKey(e.Key) % 4;
                e.Handled = TransformSelection(c => ShiftChar(c, shift), false);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926798), ex), false, this);
                // A failure still marks the key handled, so it is not typed.
                e.Handled = true;
            }
        }

        internal void ToggleSelectionCase(RoutedEventArgs e)
        {
            try
            {
                e.Handled = TransformSelection(new Func<char, char>(CycleChar), false);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926899), ex), false, this);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Marks the command handled before looking for the window, so the text box's own copy
        /// never runs, even when no window is found; OnCutExecuted does the same for cut.
        /// </summary>
        private void OnCopyExecuted(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                TextContext context = GetTextContext();
                if (context != null)
                {
                    context.CopyToClipboard();
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926952), ex), false, this);
            }
        }

        private void OnCutExecuted(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                TextContext context = GetTextContext();
                if (context != null)
                {
                    context.CutToClipboard();
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926925), ex), false, this);
            }
        }

        /// <summary>
        /// Copy and cut are enabled only when the window exists and reports a selected range.
        /// </summary>
        private void OnCellCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                e.CanExecute = (GetTextContext() != null) ? GetTextContext().IsRangeSelected : false;
            }
            catch (Exception ex)
            {
                AppLogger.ReportElementError(StringTable.Get(-2074927026), ex, this);
            }
        }

        /// <summary>
        /// Passes true for allowWhenEmpty, so a click-selected empty cell still counts the key as
        /// handled.
        /// </summary>
        internal bool ApplyCaseShift(bool uppercase)
        {
            return TransformSelection(c => ShiftCharCase(c, uppercase), true);
        }

        internal void HandleCaseShiftKey(KeyEventArgs e)
        {
            try
            {
                e.Handled = ApplyCaseShift(e.Key == Key.OemPeriod);
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074927079), ex), false, this);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The string-table text is read as 4-character groups, and index / 4 * 4 finds the start
        /// of the group holding c; for example, index 6 gives the group at 4. A NUL in the wanted
        /// slot leaves c unchanged.
        /// </summary>
        private static char ShiftChar(char c, int shift)
        {
            int index = StringTable.Get(-2074927052).IndexOf(c);
            if (index >= 0)
            {
                string group = StringTable.Get(-2074927052).Substring(index / 4 * 4, 4);
                if (group[shift] == 0)
                {
                    return c;
                }
                return group[shift];
            }
            return c;
        }

        /// <summary>
        /// Uses 3-character groups and moves one slot up or down within them. Example: index 5 is
        /// slot 2 of the group at 3; moving up gives 3, which is out of range, so c is returned,
        /// and moving down gives group[1].
        /// </summary>
        private static char ShiftCharCase(char c, bool up)
        {
            int index = StringTable.Get(-2074926089).IndexOf(c);
            if (index >= 0)
            {
                string group = StringTable.Get(-2074926089).Substring(index / 3 * 3, 3);
                index = index % 3 + (up ? 1 : -1);
                if (index > -1 && index < 3)
                {
                    return group[index];
                }
            }
            return c;
        }

        /// <summary>
        /// Moves c to the next slot of its 4-character group and wraps to slot 0 when that slot
        /// holds NUL. For example, slot 1 becomes slot 2, or slot 0 when slot 2 is NUL.
        /// </summary>
        private static char CycleChar(char c)
        {
            int index = StringTable.Get(-2074926163).IndexOf(c);
            if (index >= 0)
            {
                string group = StringTable.Get(-2074926163).Substring(index / 4 * 4, 4);
                index = index % 4 + 1;
                if (group[index] != 0)
                {
                    return group[index];
                }
                return group[0];
            }
            return c;
        }

        /// <summary>
        /// Only characters listed in the string-table set are uppercased; all others pass through
        /// unchanged.
        /// </summary>
        private static char MapToUpperCase(char c)
        {
            if (StringTable.Get(-2074878956).IndexOf(c) >= 0)
            {
                return char.ToUpper(c);
            }
            return c;
        }

        /// <summary>
        /// Returns whether the key counts as handled. Empty text gives true only with
        /// allowWhenEmpty and a mouse selection. A caret at 0 with no selection and no highlight
        /// gives true with no change.
        /// </summary>
        private bool TransformSelection(Func<char, char> map, bool allowWhenEmpty)
        {
            bool empty = string.IsNullOrEmpty(Text);
            if (empty || (!highlighted && SelectionStart == 0 && SelectionLength == 0))
            {
                if (empty)
                {
                    if (!allowWhenEmpty || !selectedByMouse)
                    {
                        return false;
                    }
                }
                return true;
            }
            bool noSelection = SelectionLength == 0;
            int start = SelectionStart;
            // With no selection, the character before the caret is mapped. For example, "ab" with
            // the caret at 2 selects (1, 1), replaces "b", then puts the caret back at 2. A
            // highlight maps the whole text.
            if (noSelection && !highlighted)
            {
                Select(SelectionStart - 1, 1);
            }
            else if (highlighted)
            {
                Select(0, Text.Length);
            }
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            string selected = SelectedText;
            for (int index = 0; index < selected.Length; index++)
            {
                builder.Append(map(selected[index]));
            }
            ReplaceSelection(builder.ToString(), false);
            if (noSelection || highlighted)
            {
                Select(start, 0);
            }
            return true;
        }

        /// <summary>
        /// Not protected by try/finally, unlike ReplaceSelection.
        /// </summary>
        internal void SetTextSilently(string text)
        {
            suppressTextProcessing = true;
            Text = text;
            suppressTextProcessing = false;
        }

        /// <summary>
        /// Space, minus and comma are turned into strings from the string table; any other key is
        /// inserted by its name.
        /// </summary>
        private static string KeyToText(Key key)
        {
            switch (key)
            {
                case Key.Space:
                    return StringTable.Get(-2074897833);
                case Key.OemMinus:
                    return StringTable.Get(-2074899184);
                case Key.OemComma:
                    return StringTable.Get(-2074875291);
            }
            return key.ToString();
        }

        private void InsertKeyText(Key key)
        {
            ReplaceSelection(KeyToText(key), true);
        }

        /// <summary>
        /// Suppression keeps Note cleanup from rewriting the inserted text. The finally block
        /// resets the flag even if the assignment throws. With moveCaret, an insert of "D" at
        /// position 2 leaves the caret at 3.
        /// </summary>
        internal void ReplaceSelection(string text, bool moveCaret)
        {
            ArgumentGuard.NotNull<string>(text, StringTable.Get(-2074926284));
            suppressTextProcessing = true;
            try
            {
                SelectedText = text;
                if (moveCaret)
                {
                    Select(SelectionStart + text.Length, 0);
                }
            }
            finally
            {
                suppressTextProcessing = false;
            }
        }

        private void RaiseAutoTab()
        {
            try
            {
                if (Cell != null && Cell.AllowAutoTab && Text.Length == 1)
                {
                    RaiseEvent(new RoutedEventArgs(AutoTabEvent));
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926289), ex), false, this);
            }
        }

        private void RaiseTextChangedUndoRecord(string oldText, string newText)
        {
            try
            {
                RaiseEvent(new StringPairEventArgs(oldText, newText, TextChangedUndoRecordEvent));
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926342), ex), false, this);
            }
        }

        private void RaiseAutoOctave(string text)
        {
            try
            {
                RaiseEvent(new TextRoutedEventArgs(text, AutoOctaveEvent));
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926443), ex), false, this);
            }
        }

        private void RaiseShortcutExpansion(string text)
        {
            try
            {
                RaiseEvent(new TextRoutedEventArgs(text, ShortcutTextExpansionEvent));
            }
            catch (Exception ex)
            {
                AppLogger.ReportWithElement(new TrackedException(StringTable.Get(-2074926432), ex), false, this);
            }
        }

        /// <summary>
        /// Copies the delegate to a local so a concurrent RemoveNavigationHandler cannot clear it
        /// between the null check and the call.
        /// </summary>
        private void RaiseNavigation(int value)
        {
            try
            {
                NoteAction handler = navigationHandler;
                if (handler != null)
                {
                    handler(this, new NoteNavigationEventArgs(value));
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportElementError(StringTable.Get(-2074926469), ex, this);
            }
        }

        /// <summary>
        /// Only a SolidColorBrush carries a colour back into the cell; any other brush leaves
        /// Cell.FontColor as it was. Unlike the instance handlers, this one rethrows after logging.
        /// </summary>
        private static void OnForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                MusicCellTextBox box = (MusicCellTextBox)d;
                if (box.Cell == null)
                {
                    return;
                }
                SolidColorBrush brush = box.Foreground as SolidColorBrush;
                if (brush != null)
                {
                    box.Cell.FontColor = brush.Color;
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportException(new TrackedException(StringTable.Get(-2074926570), ex));
                throw;
            }
        }

        private static void OnHorizontalContentAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                MusicCellTextBox box = (MusicCellTextBox)d;
                if (box.Cell == null)
                {
                    return;
                }
                // Runs for every alignment change on a box with a cell, including the assignments
                // in the constructor and UpdateFromCell.
                box.Cell.Alignment = box.HorizontalContentAlignment;
            }
            catch (Exception ex)
            {
                AppLogger.ReportException(new TrackedException(StringTable.Get(-2074926559), ex));
                throw;
            }
        }

        private static void ApplyEditFlag(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MusicCellTextBox box = d as MusicCellTextBox;
            if (box != null)
            {
                SectionGridBuilder.ToggleAdorner(box, (bool)e.NewValue);
            }
        }

        private static void ApplyUnderline(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MusicCellTextBox box = d as MusicCellTextBox;
            if (box != null)
            {
                // Writes the cell flag first, which may clear the other underline property, then
                // repaints the decorations.
                box.CellUnderline = (bool)e.NewValue;
                box.ShowUnderline();
            }
        }

        private static void ApplyDoubleUnderline(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MusicCellTextBox box = d as MusicCellTextBox;
            if (box != null)
            {
                box.CellDoubleUnderline = (bool)e.NewValue;
                box.ShowUnderline();
            }
        }

        /// <summary>
        /// Draws the underline, or a double underline as two lines, with the box's own text
        /// decorations.
        /// </summary>
        private void ShowUnderline()
        {
            // DoubleUnderline wins when both properties are true; with neither set, the
            // decorations are removed.
            TextDecorations = DoubleUnderline ? DoubleUnderlineDecorations : Underline ? System.Windows.TextDecorations.Underline : null;
        }

        /// <summary>
        /// Also makes key filtering pass through and makes TransformSelection act on the whole text
        /// until DeactivateHighlight.
        /// </summary>
        internal void ActivateHighlight()
        {
            Background = focusedBrush;
            highlighted = true;
        }

        internal void DeactivateHighlight()
        {
            Background = normalBrush;
            highlighted = false;
            // Clearing SelectedEnd also hides its adorner through ApplyEditFlag.
            if (SelectedEnd)
            {
                SelectedEnd = false;
            }
        }

        /// <summary>
        /// PageBreak cells keep their text and white foreground. For other types the silent clear
        /// still raises an undo record for Text and Note cells, and the Foreground callback writes
        /// the default colour into Cell.
        /// </summary>
        internal void ResetFormatting()
        {
            if (Cell != null)
            {
                if (CellType != MusicCellType.PageBreak)
                {
                    SetTextSilently(string.Empty);
                    Foreground = (Brush)BrushFactory.CreateFrozen(RenneTo.MusicEditor.Core.MusicCell.DefaultFontColor);
                }
                FontWeight = FontWeights.Normal;
                // FontWeight has no write-back callback, so Cell.Bold is cleared directly; the
                // underline properties clear their cell flags through their callbacks only if they
                // were true.
                Cell.Bold = false;
                Underline = false;
                DoubleUnderline = false;
            }
        }

        /// <summary>
        /// Queued from OnTextChanged, so it passes on whatever text the box holds when the
        /// dispatcher runs it.
        /// </summary>
        private void ExpandShortcut()
        {
            RaiseShortcutExpansion(Text);
        }
    }
}
