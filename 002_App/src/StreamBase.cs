using System;
using System.IO;

/// <summary>
/// Base class for the stream implementations, with shared closing and single byte handling.
/// </summary>
internal abstract partial class StreamBase :
    IDisposable
{

	public abstract bool CanRead();
	public abstract bool CanSeek();
	public abstract bool CanWrite();
	public abstract long GetLength();
	public abstract long GetStreamPosition();
	public abstract void Flush();
	public abstract int Read(byte[] buffer, int offset, int count);
	public abstract void Write(byte[] buffer, int offset, int count);
	public abstract void SetPosition(long position);
	public abstract long Seek(long offset, int origin);
	public abstract void SetLength(long length);

	#region Stream Overrides

	/// <summary>
	/// Closes the stream and releases its resources.
	/// </summary>
	public virtual void Close()
	{
		// Release(true) runs before SuppressFinalize. Dispose goes through Close, so an override
		// of Close covers both paths.
		this.Release(true);
		GC.SuppressFinalize(this);
	}

	public void Dispose()
	{
		this.Close();
	}

	protected virtual void Release(bool disposing)
	{
	}

	/// <summary>
	/// A one-byte Read that returns zero bytes means end of stream and maps to -1. This allocates
	/// on every call, so subclasses override it.
	/// </summary>
	public virtual int ReadByte()
	{
	    byte[] single = new byte[1];
		if (this.Read(single, 0, 1) == 0)
		{
			return -1;
		}
		return single[0];
	}

	public virtual void WriteByte(byte value)
	{
		var single = new byte[1];
		single[0] = value;
		this.Write(single, 0, 1);
	}

	#endregion
}
