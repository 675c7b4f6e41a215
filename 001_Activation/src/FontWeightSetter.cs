/*
 * Sets a font weight on music cell text boxes, keeping each cell's Bold flag in step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Activation.Dialogs;

internal sealed class FontWeightSetter : ElementStyler<FontWeight>
{
	public FontWeightSetter(TextContext context, IEnumerable<MusicCellTextBox> cells, FontWeight value) : base(context, cells, value)
	{
		this.b.AddRange(from cell in cells
		select cell.FontWeight);
	}

	protected override void ApplyFontWeight(MusicCellTextBox cell, FontWeight weight)
	{
		cell.FontWeight = weight;
		// Only an exact Bold weight sets the flag; SemiBold or Black clear it.
		cell.Cell().Bold = (weight == FontWeights.Bold);
	}
}
