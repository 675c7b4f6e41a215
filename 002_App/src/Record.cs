/// <summary>
/// A ByteSource whose ReadByte always returns 2. It holds a flags byte, an owner Descriptor, a
/// title, two Descriptor arrays and a fallback Descriptor, each with a getter and a same-named
/// setter. HasFirstFlag tests bit 0 of the flags and HasSecondFlag tests bit 1, so a flags value of
/// 3 sets both and 2 sets only the second. The arrays are stored and returned as the same
/// references, not copied.
/// </summary>
internal sealed class Record : ByteSource
{
    [System.Runtime.CompilerServices.SpecialName]
    public override byte ReadByte()
    {
        return 2;
    }

    private byte flags;

    public byte Flags()
    {
        return this.flags;
    }

    public void Flags(byte value)
    {
        this.flags = value;
    }

    public bool HasSecondFlag()
    {
        return (this.Flags() & 2) != 0;
    }

    public bool HasFirstFlag()
    {
        return (this.Flags() & 1) != 0;
    }

    private Descriptor owner;
    public Descriptor Owner()
    {
        return this.owner;
    }

    public void Owner(Descriptor value)
    {
        this.owner = value;
    }

    private string title;
    public string Title()
    {
        return this.title;
    }

    public void Title(string value)
    {
        this.title = value;
    }

    private Descriptor[] items;
    public Descriptor[] Items()
    {
        return this.items;
    }

    public void Items(Descriptor[] value)
    {
        this.items = value;
    }

    private Descriptor[] extras;
    public Descriptor[] Extras()
    {
        return this.extras;
    }

    public void Extras(Descriptor[] value)
    {
        this.extras = value;
    }

    private Descriptor fallback;
    public Descriptor Fallback()
    {
        return this.fallback;
    }

    public void Fallback(Descriptor value)
    {
        this.fallback = value;
    }


}
