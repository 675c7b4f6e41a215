using System.Windows.Input;

namespace A
{
    /// <summary>
    /// Command names come from StringPool, as in the other command classes.
    /// </summary>
    internal static class LogCommands
    {
        public static readonly RoutedCommand SendApplicationLogs = A.OMU.J(A.StringPool.Get(5894), A.HUU.J(A.SPZ.J()));

        public static readonly RoutedCommand ZipApplicationLogs = A.OMU.J(A.StringPool.Get(5923), A.HUU.J(A.SPZ.J()));
    }
}
