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

        public void a(SolidColorBrush value)
        {
            brush = value;
        }

        public SolidColorBrush akf()
        {
            return brush;
        }

        public void a(DialogResult value)
        {
            result = value;
        }

        public DialogResult a()
        {
            return result;
        }
    }
}
