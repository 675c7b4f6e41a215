/// <summary>
/// Pairs a music cell with an integer position; both fields stay publicly writable.
/// </summary>
internal sealed class CellPlacement
{
    public int Position;
    public RenneTo.MusicEditor.Core.MusicCell Cell;

    public CellPlacement(int position, RenneTo.MusicEditor.Core.MusicCell cell)
    {
        this.Position = position;
        this.Cell = cell;
    }
}
