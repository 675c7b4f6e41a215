/// <summary>
/// Abstract base whose subclasses supply bytes one at a time through ReadByte.
/// </summary>
internal abstract class ByteSource
{
    public abstract byte ReadByte();
}
