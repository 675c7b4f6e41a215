using System.Windows.Input;

namespace CyteTro
{
    /// <summary>
    /// Command names come from StringPool, as in the other command classes.
    /// </summary>
    internal static class LogCommands
    {
        public static readonly RoutedCommand SendApplicationLogs = new RoutedCommand(StringPool.Get(5894), typeof(LogCommands));

        public static readonly RoutedCommand ZipApplicationLogs = new RoutedCommand(StringPool.Get(5923), typeof(LogCommands));
    }
}
