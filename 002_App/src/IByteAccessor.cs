/// <summary>
/// Disposable byte access by index; reads return through out, and updates take the byte by ref.
/// </summary>
internal interface IByteAccessor : System.IDisposable
{
    void TryReadByte(int index, out byte value);

    void UpdateByte(int index, ref byte value);
}
