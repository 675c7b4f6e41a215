using System;
using System.Windows.Media;

namespace Activation.Dialogs
{
    /// <summary>
    /// The colour picker's new colour.
    /// </summary>
    public sealed class ColorChangedEventArgs : EventArgs
    {
        private readonly SolidColorBrush brush;

        public ColorChangedEventArgs(SolidColorBrush brush)
        {
            this.brush = brush;
        }

        public SolidColorBrush Brush()
        {
            return brush;
        }
    }
}
