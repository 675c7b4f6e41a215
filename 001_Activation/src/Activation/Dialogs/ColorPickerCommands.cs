/*
 * Six static routed commands owned by ColorPickerCommands, each with the name given at
 * construction. They hold no logic: invoking one does something only where a CommandBinding for
 * that same static instance handles it, and every element refers to these shared instances.
 */
using System.Windows.Input;

namespace Activation.Dialogs
{
    internal static class ColorPickerCommands
    {
        public static readonly RoutedCommand FirstCommand = new RoutedCommand("Export", typeof(ColorPickerCommands));

        public static readonly RoutedCommand SecondCommand = new RoutedCommand("Rename", typeof(ColorPickerCommands));

        public static readonly RoutedCommand ThirdCommand = new RoutedCommand("Delete", typeof(ColorPickerCommands));

        public static readonly RoutedCommand FourthCommand = new RoutedCommand("Start", typeof(ColorPickerCommands));

        public static readonly RoutedCommand FifthCommand = new RoutedCommand("FirstLast", typeof(ColorPickerCommands));

        public static readonly RoutedCommand SixthCommand = new RoutedCommand("Update", typeof(ColorPickerCommands));
    }
}
