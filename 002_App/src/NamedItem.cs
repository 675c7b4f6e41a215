/// <summary>
/// A ByteSource whose ReadByte always returns 0. It carries a Descriptor, a label string and a
/// flag. Each is read by a parameterless method and set by a same-named overload that takes the new
/// value, and no value is checked when set.
/// </summary>
internal sealed class NamedItem : ByteSource
{
    [System.Runtime.CompilerServices.SpecialName]
    public override byte ReadByte()
    {
        return 0;
    }

    private Descriptor descriptor;

    public Descriptor Descriptor()
    {
        return this.descriptor;
    }

    public void Descriptor(Descriptor value)
    {
        this.descriptor = value;
    }

    private string label;

    public string Label()
    {
        return this.label;
    }

    public void Label(string value)
    {
        this.label = value;
    }

    private bool flagged;

    public bool IsFlagged()
    {
        return this.flagged;
    }

    public void IsFlagged(bool value)
    {
        this.flagged = value;
    }


}
