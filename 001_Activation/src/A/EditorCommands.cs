using System.Windows.Input;

namespace A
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
        public static readonly RoutedCommand ClearSelectedCells = A.OMU.J(A.StringPool.Get(4944), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand DecreaseFont = A.OMU.J(A.StringPool.Get(4995), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand IncreaseFont = A.OMU.J(A.StringPool.Get(5032), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand InsertPageBreak = A.OMU.J(A.StringPool.Get(5069), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand JustifyCenter = A.OMU.J(A.StringPool.Get(5114), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand JustifyLeft = A.OMU.J(A.StringPool.Get(5153), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand JustifyRight = A.OMU.J(A.StringPool.Get(5188), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand ShowAbout = A.OMU.J(A.StringPool.Get(5225), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand ShiftCellsLeft = A.OMU.J(A.StringPool.Get(5256), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand ShiftCellsRight = A.OMU.J(A.StringPool.Get(5299), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand ShiftDefaultOctave = A.OMU.J(A.StringPool.Get(5344), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand ShiftOctaveDown = A.OMU.J(A.StringPool.Get(5395), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand ShiftOctaveUp = A.OMU.J(A.StringPool.Get(5440), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand ToggleCellBoldState = A.OMU.J(A.StringPool.Get(5481), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand ToggleCellDoubleUnderlineState = A.OMU.J(A.StringPool.Get(5536), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand ToggleCellUnderlineState = A.OMU.J(A.StringPool.Get(5615), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand TextCharacterVariationShift = A.OMU.J(A.StringPool.Get(5680), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand ToggleTabBehavior = A.OMU.J(A.StringPool.Get(5751), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand ToggleAutoTab = A.OMU.J(A.StringPool.Get(5800), A.HUU.J(A.EPZ.J()));

        public static readonly RoutedCommand ToggleTextExpansion = A.OMU.J(A.StringPool.Get(5841), A.HUU.J(A.EPZ.J()));
    }
}
