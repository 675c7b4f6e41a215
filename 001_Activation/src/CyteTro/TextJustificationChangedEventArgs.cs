/*
 * Carries the new HorizontalAlignment from TextJustificationSelector's change callback to
 * TextJustificationChanged handlers; the value is fixed at construction.
 */
using System;
using System.Windows;

namespace CyteTro
{
    internal sealed class TextJustificationChangedEventArgs : EventArgs
    {
        public TextJustificationChangedEventArgs(System.Windows.HorizontalAlignment textAlignment)
        {
            TextAlignment = textAlignment;
        }

        public System.Windows.HorizontalAlignment TextAlignment { get; private set; }
    }
}
