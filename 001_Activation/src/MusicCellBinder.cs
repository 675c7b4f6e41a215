using System.Collections.Generic;
using Activation.Dialogs;
using RenneTo.MusicEditor.Core;

internal sealed class MusicCellBinder : CellCommandBase
{
    private readonly CellPlacement[] placements;
    private readonly MusicCell[] savedCells;

    public override void LoadCells()
    {
        IReadOnlyList<MusicCellTextBox> boxes = a().aeo();
        foreach (CellPlacement placement in placements)
        {
            boxes[placement.Position].UpdateFromCell(placement.Cell);
        }
    }

    /// <summary>
    /// Writes savedCells[i] to the position of placements[i], so both arrays must line up index for
    /// index.
    /// </summary>
    public override void SaveCells()
    {
        IReadOnlyList<MusicCellTextBox> boxes = a().aeo();
        for (int i = 0; i < placements.Length; i++)
        {
            boxes[placements[i].Position].UpdateFromCell(savedCells[i]);
        }
    }
}
