/// <summary>
/// Mutable holder of Bytes, Flags, Size and Timestamp, with no validation.
/// </summary>
internal sealed class FileSnapshot
{
    public byte[] Bytes;

    public int Flags;

    public int Size;

    public System.DateTime Timestamp;
}
