/*
 * Draws a rectangular outline in the system highlight brush around a MusicCellTextBox on its
 * adorner layer. The pen thickness and how far the rectangle reaches past the element's rendered
 * size come from ConstantPool, and the constructor throws if the adorned element is of any other
 * type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Activation.Dialogs;

namespace CyteTro
{
    internal sealed class HighlightAdorner : Adorner
    {
        private MusicCellTextBox target;

        private Pen borderPen = new System.Windows.Media.Pen(SystemColors.HighlightBrush, ConstantPool.ReadDouble(1368));

        public HighlightAdorner(System.Windows.UIElement adornedElement) : base(adornedElement)
        {
            this.target = adornedElement as MusicCellTextBox;
            if (this.target == null)
            {
                throw new Cymevik.Core.CymevikException(StringPool.Get(5950), StringPool.Get(6023));
            }
        }

        /// <summary>
        /// Requests a redraw each time layout measures the adorner, so the outline keeps up with
        /// size changes of the adorned box.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            System.Windows.Size result = base.MeasureOverride(constraint);
            this.InvalidateVisual();
            return result;
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            System.Windows.Rect r = default(System.Windows.Rect);
            r = new Rect(this.AdornedElement.RenderSize);
            // Inflate grows the rectangle on every side by the two amounts; for example, amounts
            // of 2 and 1 turn a 100×20 box into 104×22 starting at (-2, -1), and negative amounts
            // shrink it.
            r.Inflate(ConstantPool.ReadDouble(1352), ConstantPool.ReadDouble(1360));
            drawingContext.DrawRectangle(null, borderPen, r);
        }
    }
}
