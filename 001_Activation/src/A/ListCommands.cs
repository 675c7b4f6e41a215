using System.Windows.Input;

namespace A
{
    /// <summary>
    /// Each command name is read from StringPool, so StringPool's static constructor must succeed
    /// first. A failure there surfaces as TypeInitializationException when this class is first
    /// used.
    /// </summary>
    internal static class ListCommands
    {
        public static readonly RoutedCommand MoveUp = A.OMU.J(A.StringPool.Get(4726), A.HUU.J(A.OPZ.J()));

        public static readonly RoutedCommand MoveDown = A.OMU.J(A.StringPool.Get(4757), A.HUU.J(A.OPZ.J()));

        public static readonly RoutedCommand Delete = A.OMU.J(A.StringPool.Get(4792), A.HUU.J(A.OPZ.J()));

        public static readonly RoutedCommand InsertNew = A.OMU.J(A.StringPool.Get(4821), A.HUU.J(A.OPZ.J()));

        public static readonly RoutedCommand Duplicate = A.OMU.J(A.StringPool.Get(4858), A.HUU.J(A.OPZ.J()));

        public static readonly RoutedCommand InsertBlankLine = A.OMU.J(A.StringPool.Get(4893), A.HUU.J(A.OPZ.J()));
    }
}
