/*
 * Builds a lookup over the cells from start onward, pairing each cell's text with the text of the
 * cell before it. The first entry always gets an empty pair, even when start is past zero, so
 * cells A, B, C with start 1 give B with "" and C with B.
 */
using System.Collections.Generic;
using Activation.Dialogs;

internal sealed class PreviousPairTable : CellNavigationBase {
    public PreviousPairTable(TextContext context, List<MusicCellTextBox> cells, int start)
        : base(context, cells.Count - start) {
        var previous = string.Empty;
        var index = 0;
        for (int i = start; i < cells.Count; i++) {
            var cell = cells[i];
            cache[index] = this.GetContext().EncodeByteInterval(cell);
            this.Texts[index] = cell.Text;
            this.PairTexts[index] = previous;
            previous = cell.Text;
            index++;
        }
    }
}
