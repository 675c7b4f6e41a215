/*
 * Builds a TextBlock that previews a music cell's sample text with the cell's wrapping, alignment,
 * bold and underline settings, and a background chosen by cell type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Activation.Dialogs
{
	internal sealed partial class CellSampleText : TextBlock
	{
		public CellSampleText(RenneTo.MusicEditor.Core.MusicCell cell = null)
		{
			this.InitializeComponent();
			if (cell == null)
			{
				return;
			}
			base.Text = cell.SampleText;
			if (cell.AllowMultiline)
			{
				base.TextWrapping = TextWrapping.Wrap;
			}
			// Stretch has no TextAlignment counterpart, so it maps to Justify, and a stretched
			// cell shows justified sample text.
			switch (cell.Alignment)
			{
			case HorizontalAlignment.Left:
				this.TextAlignment = TextAlignment.Left;
				break;
			case HorizontalAlignment.Center:
				this.TextAlignment = TextAlignment.Center;
				break;
			case HorizontalAlignment.Right:
				this.TextAlignment = TextAlignment.Right;
				break;
			case HorizontalAlignment.Stretch:
				this.TextAlignment = TextAlignment.Justify;
				break;
			}
			// The block always fills its slot, so only TextAlignment positions the text.
			this.HorizontalAlignment = HorizontalAlignment.Stretch;
			this.Margin = new Thickness(0.0);
			base.Padding = SectionGridBuilder.CellPadding;
			if (cell.Bold)
			{
				this.FontWeight = FontWeights.Bold;
			}
			if (cell.Underline)
			{
				base.TextDecorations = System.Windows.TextDecorations.Underline;
			}
			this.Background = SectionGridBuilder.GetUnfocusedBrush(cell.CellType);
		}
	}
}
