using System.Windows.Input;

namespace CyteTro
{
    /// <summary>
    /// Every name comes from a StringPool offset, and each offset must point at a length prefix.
    /// Otherwise the type initializer fails and none of these commands exist.
    /// </summary>
    internal static class EditorCommands
    {
        /// <summary>
        /// Static initializers run in the order written, so an exception in one field stops
        /// initialization of all later fields.
        /// </summary>
        public static readonly RoutedCommand ClearSelectedCells = new RoutedCommand(StringPool.Get(4944), typeof(EditorCommands));

        public static readonly RoutedCommand DecreaseFont = new RoutedCommand(StringPool.Get(4995), typeof(EditorCommands));

        public static readonly RoutedCommand IncreaseFont = new RoutedCommand(StringPool.Get(5032), typeof(EditorCommands));

        public static readonly RoutedCommand InsertPageBreak = new RoutedCommand(StringPool.Get(5069), typeof(EditorCommands));

        public static readonly RoutedCommand JustifyCenter = new RoutedCommand(StringPool.Get(5114), typeof(EditorCommands));

        public static readonly RoutedCommand JustifyLeft = new RoutedCommand(StringPool.Get(5153), typeof(EditorCommands));

        public static readonly RoutedCommand JustifyRight = new RoutedCommand(StringPool.Get(5188), typeof(EditorCommands));

        public static readonly RoutedCommand ShowAbout = new RoutedCommand(StringPool.Get(5225), typeof(EditorCommands));

        public static readonly RoutedCommand ShiftCellsLeft = new RoutedCommand(StringPool.Get(5256), typeof(EditorCommands));

        public static readonly RoutedCommand ShiftCellsRight = new RoutedCommand(StringPool.Get(5299), typeof(EditorCommands));

        public static readonly RoutedCommand ShiftDefaultOctave = new RoutedCommand(StringPool.Get(5344), typeof(EditorCommands));

        public static readonly RoutedCommand ShiftOctaveDown = new RoutedCommand(StringPool.Get(5395), typeof(EditorCommands));

        public static readonly RoutedCommand ShiftOctaveUp = new RoutedCommand(StringPool.Get(5440), typeof(EditorCommands));

        public static readonly RoutedCommand ToggleCellBoldState = new RoutedCommand(StringPool.Get(5481), typeof(EditorCommands));

        public static readonly RoutedCommand ToggleCellDoubleUnderlineState = new RoutedCommand(StringPool.Get(5536), typeof(EditorCommands));

        public static readonly RoutedCommand ToggleCellUnderlineState = new RoutedCommand(StringPool.Get(5615), typeof(EditorCommands));

        public static readonly RoutedCommand TextCharacterVariationShift = new RoutedCommand(StringPool.Get(5680), typeof(EditorCommands));

        public static readonly RoutedCommand ToggleTabBehavior = new RoutedCommand(StringPool.Get(5751), typeof(EditorCommands));

        public static readonly RoutedCommand ToggleAutoTab = new RoutedCommand(StringPool.Get(5800), typeof(EditorCommands));

        public static readonly RoutedCommand ToggleTextExpansion = new RoutedCommand(StringPool.Get(5841), typeof(EditorCommands));
    }
}
