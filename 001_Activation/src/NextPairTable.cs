/*
 * Builds a lookup over the cells from start to the end, storing for each one its encoded interval,
 * its text and the text of the cell after it. The last cell has no successor, so its pair is an
 * empty string; cells A, B, C with start 1 give B paired with C and C paired with "".
 */
using System.Collections.Generic;
using Activation.Dialogs;

internal sealed class NextPairTable : CellNavigationBase {
    public NextPairTable(TextContext context, List<MusicCellTextBox> cells, int start) :
        base(context, cells.Count - start) {
        var index = 0;
        for (int i = start; i < cells.Count - 1; i++) {
            var cell = cells[i];
            cache[index] = this.GetContext().EncodeByteInterval(cell);
            this.Texts[index] = cell.Text;
            this.PairTexts[index] = cells[i + 1].Text;
            index++;
        }

        if (start < cells.Count) {
            var last = cells[cells.Count - 1];
            cache[index] = this.GetContext().EncodeByteInterval(last);
            this.Texts[index] = last.Text;
            this.PairTexts[index] = string.Empty;
        }
    }
}
