// Stand-in for Syncfusion's docking manager (DockingManager, DockState and its event args), which
// no registry serves (see README.md). A plain Grid with only the members the program uses: the
// children whose State is Document fill the left column, docked children share the right one,
// hidden children are collapsed. The header is kept but not drawn; the dock state is saved and
// loaded as "name=State" lines.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Tools.Controls")]

namespace Syncfusion.Windows.Tools.Controls
{
    public enum DockState
    {
        Dock,
        Hidden,
        Document
    }

    public class WindowClosingEventArgs : EventArgs
    {
    }

    public class CloseButtonEventArgs : EventArgs
    {
    }

    public class DockingManager : Grid
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached("State", typeof(DockState), typeof(DockingManager), new PropertyMetadata(DockState.Dock, OnStateChanged));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.RegisterAttached("Header", typeof(object), typeof(DockingManager));

        public event EventHandler<WindowClosingEventArgs> WindowClosing;

        public DockingManager()
        {
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition());
        }

        public static DockState GetState(DependencyObject element)
        {
            return (DockState)element.GetValue(StateProperty);
        }

        public static void SetState(DependencyObject element, DockState value)
        {
            element.SetValue(StateProperty, value);
        }

        public static void SetHeader(DependencyObject element, object value)
        {
            element.SetValue(HeaderProperty, value);
        }

        public void ActivateWindow(UIElement element)
        {
            element.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        public void CloseWindow(UIElement element)
        {
            WindowClosing?.Invoke(this, new WindowClosingEventArgs());
            SetState(element, DockState.Hidden);
        }

        public void SaveDockState(TextWriter writer)
        {
            foreach (FrameworkElement child in Children)
                writer.WriteLine(child.Name + "=" + GetState(child));
        }

        public void LoadDockState(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] parts = line.Split('=');
                if (FindName(parts[0]) is DependencyObject child)
                    SetState(child, (DockState)Enum.Parse(typeof(DockState), parts[1]));
            }
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            Place();
        }

        private static void OnStateChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ((element as FrameworkElement)?.Parent as DockingManager)?.Place();
        }

        private void Place()
        {
            bool docked = false;
            foreach (UIElement child in Children)
            {
                DockState state = GetState(child);
                SetColumn(child, state == DockState.Document ? 0 : 1);
                child.Visibility = state == DockState.Hidden ? Visibility.Collapsed : Visibility.Visible;
                docked |= state == DockState.Dock;
            }
            ColumnDefinitions[1].Width = new GridLength(docked ? 1 : 0, GridUnitType.Star);
        }
    }
}
