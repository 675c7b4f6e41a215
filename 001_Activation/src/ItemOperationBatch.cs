/*
 * Apply writes each stored cell into the record at its Position through UpdateFromCell, and Revert
 * calls ResetFormatting on those same records.
 */
using Activation.Dialogs;

internal sealed class ItemOperationBatch : CellCommandBase
{
    private readonly CellPlacement[] m_snapshots;

    public override void Apply()
    {
        var staves = GetPackageRecords().GetData();
        foreach (var pair in m_snapshots)
        {
            staves[pair.Position].UpdateFromCell(pair.Cell);
        }
    }

    public override void Revert()
    {
        var staves = GetPackageRecords().GetData();
        foreach (CellPlacement pair in m_snapshots)
        {
            staves[pair.Position].ResetFormatting();
        }
    }
}
