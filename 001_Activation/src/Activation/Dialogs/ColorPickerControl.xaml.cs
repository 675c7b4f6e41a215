namespace Activation.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;

    public sealed partial class ColorPickerControl : System.Windows.Controls.UserControl
    {
        private byte[] pixel;

        public System.Windows.Media.Color SelectedColor = System.Windows.Media.Colors.Gray;

        private System.EventHandler colorChanged;











        private System.Windows.Controls.Primitives.DragDeltaEventHandler dragDelta;

        private readonly System.Windows.Media.TranslateTransform selectorTransform = new System.Windows.Media.TranslateTransform();


        public ColorPickerControl()
        {
            DataContext = this;
            InitializeComponent();
            brightnessSlider.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(OnBrightnessChanged);
            selectorEllipse.RenderTransform = selectorTransform;
            selectorEllipse.RenderTransformOrigin = new System.Windows.Point(1.0, 1.0);
            selectorBorder.Cursor = System.Windows.Input.Cursors.Cross;
            brightnessSlider.Value = 0.5;
        }

        public static System.Windows.DependencyProperty SelectedBrushProperty = System.Windows.DependencyProperty.Register(
            StringTable.Get(-2074892174), typeof(System.Windows.Media.SolidColorBrush), typeof(ColorPicker), new System.Windows.PropertyMetadata(Brushes.White));

        public void AddColorChanged(System.EventHandler value)
        {
            System.EventHandler handler2;
            System.EventHandler handler = colorChanged;
            do
            {
                handler2 = handler;
                System.EventHandler handler3 = (System.EventHandler)System.Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange(ref colorChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        public void RemoveColorChanged(System.EventHandler value)
        {
            System.EventHandler handler2;
            System.EventHandler handler = colorChanged;
            do
            {
                handler2 = handler;
                System.EventHandler handler3 = (System.EventHandler)System.Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange(ref colorChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        public void AddDragDelta(System.Windows.Controls.Primitives.DragDeltaEventHandler value)
        {
            System.Windows.Controls.Primitives.DragDeltaEventHandler handler2;
            System.Windows.Controls.Primitives.DragDeltaEventHandler handler = dragDelta;
            do
            {
                handler2 = handler;
                System.Windows.Controls.Primitives.DragDeltaEventHandler handler3 = (System.Windows.Controls.Primitives.DragDeltaEventHandler)System.Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange(ref dragDelta, handler3, handler2);
            }
            while (handler != handler2);
        }

        public void RemoveDragDelta(System.Windows.Controls.Primitives.DragDeltaEventHandler value)
        {
            System.Windows.Controls.Primitives.DragDeltaEventHandler handler2;
            System.Windows.Controls.Primitives.DragDeltaEventHandler handler = dragDelta;
            do
            {
                handler2 = handler;
                System.Windows.Controls.Primitives.DragDeltaEventHandler handler3 = (System.Windows.Controls.Primitives.DragDeltaEventHandler)System.Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange(ref dragDelta, handler3, handler2);
            }
            while (handler != handler2);
        }

        private void RaiseDragDelta(System.Windows.Controls.Primitives.DragDeltaEventArgs args)
        {
            System.Windows.Controls.Primitives.DragDeltaEventHandler handler = dragDelta;
            if (handler != null) handler(this, args);
        }

        public System.Windows.Media.SolidColorBrush SelectedBrush
        {
            get => (System.Windows.Media.SolidColorBrush)GetValue(SelectedBrushProperty);
            set
            {
                SetValue(SelectedBrushProperty, value);
            }
        }

        private void OnThumbDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            this.RaiseDragDelta(e);
        }

        public void SetBorderStyle(bool flat)
        {
            if (flat)
            {
                outerBorder.Margin = new System.Windows.Thickness(0);
                outerBorder.CornerRadius = new System.Windows.CornerRadius(0);
            }
        }

        private void RaiseColorChanged(ColorDialogEventArgs args)
        {
            System.EventHandler handler = colorChanged;
            if (handler != null) handler(this, args);
        }

        private void OnImageMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                var source = (System.Windows.Media.Imaging.BitmapSource)((System.Windows.Controls.Image)e.Source).Source;
                var point = Mouse.GetPosition(e.Source as System.Windows.Controls.Image);
                System.Windows.Media.Imaging.CroppedBitmap croppedBitmap = new System.Windows.Media.Imaging.CroppedBitmap(source, new System.Windows.Int32Rect((int)point.X, (int)point.Y, 1, 1));
                pixel = new byte[4];
                try
                {
                    croppedBitmap.CopyPixels(pixel, 4, 0);
                    ApplyPickedColor();
                    MoveSelector();
                }
                catch
                {
                }
                UpdateGradient();
            }
            catch (Exception) { }
        }

        private void ApplyPickedColor()
        {
            this.SelectedColor = System.Windows.Media.Color.FromRgb((byte)this.pixel[2], (byte)this.pixel[1], (byte)this.pixel[0]);
            this.previewBorder.Background = new System.Windows.Media.SolidColorBrush(Color.FromRgb((byte)this.pixel[2], (byte)this.pixel[1], (byte)this.pixel[0]));
            this.brightnessSlider.Value = 0.5;
            this.SelectedBrush = new System.Windows.Media.SolidColorBrush(this.SelectedColor);
        }

        private void MoveSelector()
        {
            this.selectorTransform.X = Mouse.GetPosition(this.selectorBorder).X - this.selectorBorder.ActualWidth / 2.0;
            this.selectorTransform.Y = Mouse.GetPosition(this.selectorBorder).Y - this.selectorBorder.ActualHeight / 2.0;
        }

        private void OnBrightnessChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.pixel == null)
            {
                this.pixel = new byte[3];
                this.pixel[2] = this.SelectedColor.R;
                this.pixel[1] = this.SelectedColor.G;
                this.pixel[0] = this.SelectedColor.B;
            }
            var coreColor = System.Windows.Media.Color.FromRgb((byte)this.pixel[2], (byte)this.pixel[1], (byte)this.pixel[0]);
            var x = (float)e.NewValue;
            float p, q, r;
            if (x >= 0.5f)
            {
                p = coreColor.ScR + (1f - coreColor.ScR) * ((x - 0.5f) * 2f);
                q = coreColor.ScG + (1f - coreColor.ScG) * ((x - 0.5f) * 2f);
                r = coreColor.ScB + (1f - coreColor.ScB) * ((x - 0.5f) * 2f);
            }
            else
            {
                p = coreColor.ScR * x * 2f;
                q = coreColor.ScG * x * 2f;
                r = coreColor.ScB * x * 2f;
            }
            this.SelectedColor = System.Windows.Media.Color.FromScRgb(1, p, q, r);
            this.previewBorder.Background = new System.Windows.Media.SolidColorBrush(this.SelectedColor);
            this.SelectedBrush = new System.Windows.Media.SolidColorBrush(this.SelectedColor);
        }

        private void UpdateGradient()
        {
            var coreColor = System.Windows.Media.Color.FromRgb((byte)this.pixel[2], (byte)this.pixel[1], (byte)this.pixel[0]);
            var r = coreColor.ScR;
            var g = coreColor.ScG;
            var b = coreColor.ScB;
            System.Windows.Media.LinearGradientBrush linearGradientBrush = this.gradientBorder.Background as System.Windows.Media.LinearGradientBrush;
            linearGradientBrush.StartPoint = new System.Windows.Point(0, 1);
            linearGradientBrush.EndPoint = new System.Windows.Point(0, 0);
            linearGradientBrush.GradientStops[0].Color = System.Windows.Media.Color.FromScRgb(1, 0, 0, 0);
            linearGradientBrush.GradientStops[1].Color = System.Windows.Media.Color.FromScRgb(1, r, g, b);
            linearGradientBrush.GradientStops[2].Color = System.Windows.Media.Color.FromScRgb(1, 1, 1, 1);
        }

        private void OnImageMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed && e.Source.GetType().Equals(typeof(System.Windows.Controls.Image)))
            {
                var source = (System.Windows.Media.Imaging.BitmapSource)((System.Windows.Controls.Image)e.Source).Source;
                var point = Mouse.GetPosition(e.Source as System.Windows.Controls.Image);
                System.Windows.Media.Imaging.CroppedBitmap croppedBitmap = new System.Windows.Media.Imaging.CroppedBitmap(source, new System.Windows.Int32Rect((int)point.X, (int)point.Y, 1, 1));
                this.pixel = new byte[4];
                try
                {
                    croppedBitmap.CopyPixels(this.pixel, 4, 0);
                    MoveSelector();
                    ApplyPickedColor();
                    Mouse.Synchronize();
                }
                catch { }
                UpdateGradient();
            }
        }

        private void OnOkClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ColorDialogEventArgs args = new ColorDialogEventArgs();
            args.SetBrush(SelectedBrush);
            args.SetResult(CustomWPFColorPicker.DialogResult.Ok);
            this.RaiseColorChanged(args);
        }

        private void OnCancelClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ColorDialogEventArgs args = new ColorDialogEventArgs();
            args.SetResult(CustomWPFColorPicker.DialogResult.Cancel);
            this.RaiseColorChanged(args);
        }
    }
}
