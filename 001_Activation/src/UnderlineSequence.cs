/*
 * Captures each text box's underline flags as pairs. When a pair is applied, a true first flag
 * sets single underline only; otherwise double underline follows the second flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Activation.Dialogs;

internal sealed class UnderlineSequence : ElementStyler<ValueTuple<bool, bool>> {
	public UnderlineSequence(TextContext a, IEnumerable<MusicCellTextBox> b, bool c)
		: base(a, b, new ValueTuple<bool, bool>(false, c)) {
		this.b.AddRange(b.Select(ac => new ValueTuple<bool, bool>(ac.Underline, ac.DoubleUnderline)));
	}

	protected override void ApplyUnderline(MusicCellTextBox a, ValueTuple<bool, bool> b) {
		if (b.Item1) {
			a.DoubleUnderline = false;
			a.Underline = true;
		} else {
			a.Underline = false;
			a.DoubleUnderline = b.Item2;
		}
	}
}
