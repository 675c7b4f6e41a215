using System.Windows.Input;

namespace CyteTro
{
    /// <summary>
    /// Each command name is read from StringPool, so StringPool's static constructor must succeed
    /// first. A failure there surfaces as TypeInitializationException when this class is first
    /// used.
    /// </summary>
    internal static class ListCommands
    {
        public static readonly RoutedCommand MoveUp = new RoutedCommand(StringPool.Get(4726), typeof(ListCommands));

        public static readonly RoutedCommand MoveDown = new RoutedCommand(StringPool.Get(4757), typeof(ListCommands));

        public static readonly RoutedCommand Delete = new RoutedCommand(StringPool.Get(4792), typeof(ListCommands));

        public static readonly RoutedCommand InsertNew = new RoutedCommand(StringPool.Get(4821), typeof(ListCommands));

        public static readonly RoutedCommand Duplicate = new RoutedCommand(StringPool.Get(4858), typeof(ListCommands));

        public static readonly RoutedCommand InsertBlankLine = new RoutedCommand(StringPool.Get(4893), typeof(ListCommands));
    }
}
