/// <summary>
/// Wraps a stream and XORs each byte with a mask built from the key and the byte's absolute
/// position, so Write and Read undo each other at the same offsets. Length, seeking, flushing and
/// capability queries pass straight through.
/// </summary>
internal sealed class XorStream : StreamBase {
    private readonly int key;

    private readonly System.IO.Stream baseStream;

    public XorStream(System.IO.Stream stream, int seed) {
        baseStream = stream;
        key = seed ^ -559030707;
    }

    public System.IO.Stream GetBaseStream() {
        return baseStream;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override bool CanRead() {
        return GetBaseStream().CanRead;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override bool CanSeek() {
        return GetBaseStream().CanSeek;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override bool CanWrite() {
        return GetBaseStream().CanWrite;
    }

    public override void Flush() {
        GetBaseStream().Flush();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override long GetLength() {
        return GetBaseStream().Length;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override long GetStreamPosition() {
        return GetBaseStream().Position;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetPosition(long position) {
        GetBaseStream().Position = position;
    }

    private byte XorByte(byte value, uint position) {
        // Only the low eight bits of key and position count, so the mask repeats every 256 bytes;
        // for example, position 258 uses the same mask as position 2.
        byte mask = (byte)((uint)key ^ position);
        return (byte)((uint)value ^ (uint)mask);
    }

    public override void Write(byte[] buffer, int offset, int count) {
        // The base stream must expose a readable Position. Masking works on a copy, so the
        // caller's buffer stays unchanged.
        uint position = (uint)GetStreamPosition();
        byte[] masked = new byte[count];
        for (uint index = 0u; index < count; index++) {
            masked[index] = XorByte(buffer[index + offset], position + index);
        }
        GetBaseStream().Write(masked, 0, count);
    }

    public override int Read(byte[] buffer, int offset, int count) {
        uint position = (uint)GetStreamPosition();
        // Only the bytesRead bytes are unmasked, counting from the position held before the read.
        int bytesRead = GetBaseStream().Read(buffer, offset, count);
        for (int end = offset + bytesRead; offset < end; offset++) {
            buffer[offset] = XorByte(buffer[offset], position++);
        }
        return bytesRead;
    }

    public override long Seek(long offset, int origin) {
        // Origins 0, 1 and 2 map to Begin, Current and End; any other value throws.
        System.IO.SeekOrigin seekOrigin = origin switch
        {
            0 => System.IO.SeekOrigin.Begin,
            1 => System.IO.SeekOrigin.Current,
            2 => System.IO.SeekOrigin.End,
            _ => throw new System.ArgumentException(),
        };
        return GetBaseStream().Seek(offset, seekOrigin);
    }

    public override void SetLength(long length) {
        GetBaseStream().SetLength(length);
    }
}
