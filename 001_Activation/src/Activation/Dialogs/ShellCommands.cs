/*
 * Declares 23 routed commands for use in the activation dialogs, each named by a StringTable entry
 * and owned by the ShellCommands type. The commands hold no execution logic of their own. In WPF,
 * a RoutedCommand does nothing until a CommandBinding in the element tree handles its Executed and
 * CanExecute events.
 */
using System.Windows.Input;

namespace Activation.Dialogs
{
    /// <summary>
    /// Static and holding only static readonly fields, so each command instance is created once,
    /// when the type is first used, and shared by every element that binds to it.
    /// </summary>
    internal static class ShellCommands
    {
        #region Commands

        /// <summary>
        /// The field initializers run in the order they are written. StringTable must therefore be
        /// usable by the time any member of ShellCommands is first accessed.
        /// </summary>
        public static readonly RoutedCommand Command01 = new RoutedCommand(StringTable.Get(-2074879058), typeof(ShellCommands));

        public static readonly RoutedCommand Command02 = new RoutedCommand(StringTable.Get(-2074879154), typeof(ShellCommands));

        public static readonly RoutedCommand Command03 = new RoutedCommand(StringTable.Get(-2074879113), typeof(ShellCommands));

        public static readonly RoutedCommand Command04 = new RoutedCommand(StringTable.Get(-2074879216), typeof(ShellCommands));

        public static readonly RoutedCommand Command05 = new RoutedCommand(StringTable.Get(-2074879171), typeof(ShellCommands));

        public static readonly RoutedCommand Command06 = new RoutedCommand(StringTable.Get(-2074879193), typeof(ShellCommands));

        public static readonly RoutedCommand Command07 = new RoutedCommand(StringTable.Get(-2074879281), typeof(ShellCommands));

        public static readonly RoutedCommand Command08 = new RoutedCommand(StringTable.Get(-2074879256), typeof(ShellCommands));

        public static readonly RoutedCommand Command09 = new RoutedCommand(StringTable.Get(-2074879330), typeof(ShellCommands));

        public static readonly RoutedCommand Command10 = new RoutedCommand(StringTable.Get(-2074879302), typeof(ShellCommands));

        public static readonly RoutedCommand Command11 = new RoutedCommand(StringTable.Get(-2074879321), typeof(ShellCommands));

        public static readonly RoutedCommand Command12 = new RoutedCommand(StringTable.Get(-2074879417), typeof(ShellCommands));

        public static readonly RoutedCommand Command13 = new RoutedCommand(StringTable.Get(-2074879388), typeof(ShellCommands));

        /// <summary>
        /// Commands match by instance, not by name, so bindings and inputs must reference these
        /// same fields.
        /// </summary>
        public static readonly RoutedCommand Command14 = new RoutedCommand(StringTable.Get(-2074879473), typeof(ShellCommands));

        public static readonly RoutedCommand Command15 = new RoutedCommand(StringTable.Get(-2074879455), typeof(ShellCommands));

        public static readonly RoutedCommand Command16 = new RoutedCommand(StringTable.Get(-2074878465), typeof(ShellCommands));

        public static readonly RoutedCommand Command17 = new RoutedCommand(StringTable.Get(-2074878570), typeof(ShellCommands));

        public static readonly RoutedCommand Command18 = new RoutedCommand(StringTable.Get(-2074878560), typeof(ShellCommands));

        public static readonly RoutedCommand Command19 = new RoutedCommand(StringTable.Get(-2074878641), typeof(ShellCommands));

        public static readonly RoutedCommand Command20 = new RoutedCommand(StringTable.Get(-2074878614), typeof(ShellCommands));

        public static readonly RoutedCommand Command21 = new RoutedCommand(StringTable.Get(-2074878709), typeof(ShellCommands));

        public static readonly RoutedCommand Command22 = new RoutedCommand(StringTable.Get(-2074878668), typeof(ShellCommands));
        /// <summary>
        /// The last of the 23 commands. It is built the same way as the others, with its own
        /// StringTable name.
        /// </summary>
        public static readonly RoutedCommand Command23 = new RoutedCommand(StringTable.Get(-2074878755), typeof(ShellCommands));

        #endregion Commands
    }
}
