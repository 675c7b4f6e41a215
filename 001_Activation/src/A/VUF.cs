namespace A
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// VisualTreeUtils under the names the main window calls.
    /// </summary>
    internal static class VUF
    {
        internal static void J<T>(ItemCollection items, IEnumerable<T> itemsToRemove) where T : Control
        {
            items.RemoveItemsAndRedundantSeparators(itemsToRemove);
        }

        internal static T J<T>(DependencyObject element) where T : DependencyObject
        {
            return VisualTreeUtils.FindAncestor<T>(element);
        }
    }
}
