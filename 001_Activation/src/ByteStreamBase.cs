/*
 * Defines an abstract byte stream whose subclasses supply reading, writing, seeking and length
 * handling. Close and Dispose both run ReleaseResources(true) and suppress finalization, so
 * subclasses release their resources by overriding that hook. The single-byte helpers wrap the
 * abstract Read and Write in one-byte buffers.
 */
using System;

internal abstract partial class ByteStreamBase : IDisposable {
    public abstract bool CanRead { get; }
    public abstract bool CanSeek { get; }
    public abstract bool CanWrite { get; }
    public abstract long Length { get; }
    public abstract long Position { get; }
    public abstract void Flush();
    public abstract int Read(byte[] buffer, int offset, int count);
    public abstract void Write(byte[] buffer, int offset, int count);
    public abstract void SetLength(long length);
    public abstract long Seek(long offset, System.IO.SeekOrigin origin);
    public abstract void SetPosition(long position);

    public virtual void Close() { ReleaseResources(true); GC.SuppressFinalize(this); }

    public void Dispose() { Close(); }

    protected virtual void ReleaseResources(bool disposing) { } //nop

    public virtual int ReadByte() {
        var dest = new byte[1];
        // A Read returning zero bytes means end of stream, reported as -1 so it cannot be confused
        // with a real byte value of 0 to 255.
        if (Read(dest, 0, 1) == 0) { return -1; }
        return dest[0];
    }

    public virtual void WriteByte(byte value) {
        var buffer = new byte[1];
        buffer[0] = value;

        Write(buffer, 0, 1);
    }
}
