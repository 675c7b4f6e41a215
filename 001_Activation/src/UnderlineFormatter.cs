/*
 * Applies underline state to cell text boxes through ElementStyler, using an (underline, double
 * underline) pair. The requested value never asks for a double underline, and each box's current
 * pair is recorded in b, in order.
 */
using System.Collections.Generic;
using System.Linq;
using Activation.Dialogs;

internal sealed class UnderlineFormatter : ElementStyler<System.ValueTuple<bool, bool>>
{
	public UnderlineFormatter(TextContext context, IEnumerable<MusicCellTextBox> textBoxes, bool underline) : base(context, textBoxes, new System.ValueTuple<bool, bool>(underline, false))
	{
		this.b.AddRange(textBoxes.Select(textBox => new System.ValueTuple<bool, bool>(textBox.Underline, textBox.DoubleUnderline)));
	}
	protected override void ApplyUnderline(MusicCellTextBox textBox, System.ValueTuple<bool, bool> value)
	{
		// A double underline takes priority and clears the single underline. Otherwise the double
		// underline is cleared and the single underline follows Item1.
		if (value.Item2)
		{
			textBox.Underline = false;
			textBox.DoubleUnderline = true;
			return;
		}
		textBox.DoubleUnderline = false;
		textBox.Underline = value.Item1;
	}
}
