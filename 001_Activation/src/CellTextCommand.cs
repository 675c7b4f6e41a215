/// <summary>
/// The cell's text-change record: PrimaryText holds the old text, SecondaryText the new.
/// </summary>
internal static class CellTextCommand
{
    public delegate void CellChangedHandler(object sender, StringPairEventArgs e);
}
