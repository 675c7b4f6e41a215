/*
 * A colour picker control whose selected colour lives in the CurrentColor dependency property. A
 * colour can arrive three ways: SelectColorCommand with a colour string parameter, a borderless
 * modal window hosting ColorPickerControl, or ShowColor called from outside. Every change passes
 * through OnCurrentColorChanged, which raises the ColorChanged handlers unless the quiet flag is
 * set, so ShowColor can display a colour without raising ColorChanged. The colorWindow field is
 * shared between MoreColorsButton_Click and the window's key, drag and colour handlers, which
 * expect it to have been created first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using CustomWPFColorPicker;
using DialogResult = CustomWPFColorPicker.DialogResult;

namespace Activation.Dialogs
{
    public sealed partial class ColorPicker : UserControl
    {
        /// <summary>
        /// Defaults to black; assigning the same brush instance again does not call
        /// OnCurrentColorChanged, so no ColorChanged is raised.
        /// </summary>
        public static DependencyProperty CurrentColorProperty = DependencyProperty.Register("CurrentColor", typeof(SolidColorBrush), typeof(ColorPicker), new PropertyMetadata(Brushes.Black, new PropertyChangedCallback(OnCurrentColorChanged)));

        /// <summary>
        /// Handled by SelectColorCommand_Executed; its parameter must be text that ColorConverter
        /// can parse, such as a colour name or a #AARRGGBB value.
        /// </summary>
        public static RoutedUICommand SelectColorCommand = new RoutedUICommand("DrawColor", "DrawColor", typeof(ColorPicker));

        /// <summary>
        /// Null until MoreColorsButton_Click runs; it is replaced each time that button opens a new
        /// window.
        /// </summary>
        private Window colorWindow;

        private EventHandler<ColorChangedEventArgs> colorChanged;

        /// <summary>
        /// True only while ShowColor runs; OnCurrentColorChanged checks it to suppress
        /// ColorChanged.
        /// </summary>
        private bool quiet;

        public SolidColorBrush CurrentColor
        {
            get
            {
                return (SolidColorBrush)base.GetValue(ColorPicker.CurrentColorProperty);
            }
            set
            {
                base.SetValue(ColorPicker.CurrentColorProperty, value);
            }
        }

        /// <summary>
        /// Shows the colour of the focused cell without raising ColorChanged.
        /// </summary>
        public void ShowColor(Brush brush)
        {
            this.quiet = true;
            // The finally block resets quiet even if the cast throws for a brush that is not a
            // SolidColorBrush, so later changes are not silently suppressed.
            try
            {
                this.CurrentColor = (SolidColorBrush)brush;
            }
            finally
            {
                this.quiet = false;
            }
        }

        public void AddColorChangedHandler(EventHandler<ColorChangedEventArgs> handler)
        {
            // Lock-free add: combine against a snapshot and publish it with CompareExchange,
            // retrying whenever another thread swapped the delegate in between, so no concurrent
            // subscription is lost.
            EventHandler<ColorChangedEventArgs> eventHandler = this.colorChanged;
            EventHandler<ColorChangedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ColorChangedEventArgs> value = (EventHandler<ColorChangedEventArgs>)System.Delegate.Combine(eventHandler2, handler);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref this.colorChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void RemoveColorChangedHandler(EventHandler<ColorChangedEventArgs> handler)
        {
            // Same retry loop as AddColorChangedHandler, using Delegate.Remove; removing a handler
            // that was never added leaves the list as it was.
            EventHandler<ColorChangedEventArgs> eventHandler = this.colorChanged;
            EventHandler<ColorChangedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<ColorChangedEventArgs> value = (EventHandler<ColorChangedEventArgs>)System.Delegate.Remove(eventHandler2, handler);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref this.colorChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public ColorPicker()
        {
            // Makes the control its own DataContext, so bindings in its markup resolve against its
            // own properties.
            this.DataContext = this;
            this.InitializeComponent();
            // The binding routes SelectColorCommand raised inside this control to this instance's
            // handler.
            this.CommandBindings.Add(new CommandBinding(ColorPicker.SelectColorCommand, this.SelectColorCommand_Executed));
        }

        private void SelectColorCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Example: a parameter of "Red" yields an opaque red brush; a string ColorConverter
            // cannot parse throws here, and so does a null parameter.
            this.CurrentColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(e.Parameter.ToString()));
        }

        private static void ShowOwnedDialog(Window window)
        {
            // Making the main window the owner lets CenterOwner place the dialog over it.
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
        }

        private void ColorWindow_KeyDown(object sender, KeyEventArgs args)
        {
            if (args.Key == Key.Escape)
            {
                this.colorWindow.Close();
            }
        }

        private void SwatchButton_Click(object sender, RoutedEventArgs e)
        {
            this.ColorPopup.IsOpen = false;
            // Leaves the click unhandled so it keeps routing to ancestors after the popup closes.
            e.Handled = false;
        }

        private void MoreColorsButton_Click(object sender, RoutedEventArgs e)
        {
            this.ColorPopup.IsOpen = false;
            ColorPickerControl colorPickerControl = new ColorPickerControl();
            // Borderless, transparent and sized to its content, so ColorPickerControl draws the
            // whole visible frame; with no title bar, moving it depends on DragDelta and closing
            // it on Escape or a colour result.
            this.colorWindow = new Window
            {
                AllowsTransparency = true,
                Content = colorPickerControl,
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                Background = new SolidColorBrush(Colors.Transparent),
                Padding = new Thickness(0.0),
                Margin = new Thickness(0.0),
                WindowState = WindowState.Normal,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            this.colorWindow.KeyDown += new KeyEventHandler(this.ColorWindow_KeyDown);
            colorPickerControl.AddColorChanged(new EventHandler(this.ColorControl_ColorChanged));
            colorPickerControl.AddDragDelta(new DragDeltaEventHandler(this.ColorControl_DragDelta));
            // Blocks until the window closes, either through Escape or through
            // ColorControl_ColorChanged.
            ColorPicker.ShowOwnedDialog(this.colorWindow);
        }

        private void ColorControl_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Lets the window, which has no title bar, be moved by dragging within the picker.
            this.colorWindow.DragMove();
        }

        private void ColorControl_ColorChanged(object sender, System.EventArgs e)
        {
            // The window closes for every result; only a result other than Cancel changes
            // CurrentColor, which then raises ColorChanged.
            this.colorWindow.Close();
            // The cast throws if the picker raises this event with any other EventArgs type.
            ColorDialogEventArgs dialogArgs = (ColorDialogEventArgs)e;
            if (dialogArgs.GetResult() != DialogResult.Cancel)
            {
                this.CurrentColor = dialogArgs.GetBrush();
            }
        }

        private static void OnCurrentColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker colorPicker = d as ColorPicker;
            SolidColorBrush solidColorBrush = e.NewValue as SolidColorBrush;
            // Skips senders that are not a ColorPicker, null values (the setter accepts null) and
            // changes made through ShowColor.
            if (colorPicker != null && solidColorBrush != null && !colorPicker.quiet)
            {
                colorPicker.OnColorChanged(new ColorChangedEventArgs(solidColorBrush));
            }
        }

        private void OnColorChanged(ColorChangedEventArgs e)
        {
            // With no subscribers the change simply goes unannounced.
            if (this.colorChanged != null)
            {
                this.colorChanged(this, e);
            }
        }
    }
}
