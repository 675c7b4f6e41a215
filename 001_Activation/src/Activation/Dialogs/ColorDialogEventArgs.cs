using System;
using System.Windows.Media;
using CustomWPFColorPicker;

namespace Activation.Dialogs
{
    /// <summary>
    /// How the "more colours" dialog closed, and the colour chosen with OK.
    /// </summary>
    public sealed class ColorDialogEventArgs : EventArgs
    {
        private SolidColorBrush brush;
        private DialogResult result;

        public void SetBrush(SolidColorBrush value)
        {
            brush = value;
        }

        public SolidColorBrush GetBrush()
        {
            return brush;
        }

        public void SetResult(DialogResult value)
        {
            result = value;
        }

        public DialogResult GetResult()
        {
            return result;
        }
    }
}
