using System;
using System.IO;

/// <summary>
/// An in-memory store that can be treated as a stream
/// </summary>
internal sealed class ByteBufferStream : StreamBase, IDisposable {
	#region Instance Fields

	/// <summary>
	/// Storage
	/// </summary>
	private byte[] buffer;
	/// <summary>
	/// Beginning of store, usually 0.
	/// </summary>
	private int origin;
	/// <summary>
	/// Current position within the stream.
	/// </summary>
	private int position;
	/// <summary>
	/// One larger than the last valid postion.
	/// </summary>
	private int end;
	/// <summary>
	/// Total length of buffer.
	/// </summary>
	private int capacity;
	/// <summary>
	/// True if buffer can be expanded on writing.
	/// </summary>
	private bool expandable;
	/// <summary>
	/// True if stream is writeable.
	/// </summary>
	private bool writable;
	/// <summary>
	/// True if this stream is open.
	/// </summary>
	private bool isOpen;
	/// <summary>
	/// True if disposed.
	/// </summary>
	private bool disposed;

	#endregion

	/// <summary>
	/// Construct buffer with an expanding store
	/// </summary>
	/// <param name = "lengthHint">Hint of initial store capacity</param>
	public ByteBufferStream (int lengthHint)
	{
		// Only this constructor sets expandable. The other two keep a fixed store that throws when
		// a write needs more room.
		if (lengthHint < 0)
			throw new ArgumentOutOfRangeException();
		// A zero hint is allowed. The first write then grows the store to at least 256 bytes.
		this.buffer = new byte [lengthHint];
		this.capacity = lengthHint;
		this.expandable = true;
		this.writable = true;
		this.origin = 0;
		this.isOpen = true;
	}

	/// <summary>
	/// Construct buffer with fixed store
	/// </summary>
	/// <param name = "buffer">Store to use</param>
	/// <param name = "writable">True for a writeable buffer</param>
	public ByteBufferStream (byte[] buffer, bool writable)
	{
		if (buffer == null) throw new ArgumentNullException();
		this.buffer = buffer;
		// The whole array counts as data: end is its length and position starts at 0.
		this.capacity = this.end = buffer.Length;
		this.writable = writable;
		this.origin = 0;
		this.isOpen = true;
	}

	/// <summary>
	/// Construct buffer
	/// </summary>
	/// <param name = "buffer">Store to use</param>
	/// <param name = "index">Starting index to use</param>
	/// <param name = "count">Length to use</param>
	/// <param name = "writable">True if buffer is writeable</param>
	public ByteBufferStream (byte[] buffer, int index, int count, bool writable)
	{
		if (buffer == null) throw new ArgumentNullException();
		if (index < 0) throw new ArgumentOutOfRangeException();
		if (count < 0) throw new ArgumentOutOfRangeException();
		// The subtraction avoids overflow in index + count. With length 8, index 4 and count 6, 8
		// - 4 = 4 < 6, so this throws.
		if (buffer.Length - index < count) throw new ArgumentException();
		this.buffer = buffer;
		// Public positions are relative to origin. With index 4, SetPosition(2) puts the internal
		// position at 6.
		this.position = this.origin = index;
		// Capacity is index + count and the store cannot expand, so Capacity() returns count.
		this.capacity = this.end = index + count;
		this.writable = writable;
		this.expandable = false;
		this.isOpen = true;
	}

	#region Stream Overrides

	/// <summary>
	/// Gets the ability to handle seeking.
	/// </summary>
	public override bool CanSeek()
	{
		return this.isOpen;
	}

	/// <summary>
	/// Gets the ability to handle reading.
	/// </summary>
	public override bool CanRead()
	{
		return this.isOpen;
	}

	/// <summary>
	/// Gets the ability to handle writing.
	/// </summary>
	public override bool CanWrite()
	{
		return this.writable;
	}

	/// <summary>
	/// Track whether Dispose has been called.
	/// </summary>
	protected override void Release(bool disposing)
	{
		// Repeated calls do nothing. The disposing path clears isOpen and writable, after which
		// most members throw.
		if (!this.disposed)
		{
			if (disposing)
			{
				this.isOpen = false;
				this.writable = false;
				this.expandable = false;
			}
			this.disposed = true;
		}
	}

	/// <summary>
	/// Expand buffer storage if necessary
	/// </summary>
	/// <param name = "newLength">New length</param>
	/// <returns>True if store has expanded</returns>
	private bool EnsureCapacity(int newLength)
	{
		// A negative length here comes from an int sum that overflowed in the caller.
		if (newLength < 0)
		{
			// overflow
			throw new IOException();
		}
		if (newLength > this.capacity)
		{
			// Growth is at least 256 bytes and at least double. Capacity 100 needing 150 grows to
			// 256, and capacity 300 needing 310 grows to 600.
			int _newLength = newLength;
			if (_newLength < 256) _newLength = 256;
			if (_newLength < this.capacity * 2) _newLength = this.capacity * 2;
			SetCapacity(_newLength);
			// True means a fresh zero-filled array was allocated, so callers can skip clearing the
			// gap.
			return true;
		}
		return false;
	}

	/// <summary>
	/// Does nothing.
	/// </summary>
	public override void Flush()
	{
	}

	/// <summary>
	/// Returns a byte array containing the buffer store.
	/// </summary>
	internal byte[] GetBuffer()
	{
		// This is the live array, not a copy. It includes bytes before origin and past end, and is
		// null after SetCapacity(0).
		return this.buffer;
	}

	/// <summary>
	/// Returns the start and the end of the data written to store.
	/// </summary>
	internal void GetExtent(out int start, out int stop)
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		start = this.origin;
		stop = this.end;
	}

	internal int GetPosition()
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		return this.position;
	}

	/// <summary>
	/// Skips bytes by seeking ahead in the stream.
	/// </summary>
	/// <param name = "count">The number of bytes to skip.</param>
	/// <returns>The number of bytes skipped.</returns>
	public int Skip(int count)
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		
		// Jump ahead into the store
		int _nSkipping = this.end - this.position;
		if (_nSkipping > count) _nSkipping = count;
		if (_nSkipping < 0) _nSkipping = 0;
		this.position += _nSkipping;
		return _nSkipping;
	}

	/// <summary>
	/// Returns the size of the store counted from its beginning.
	/// </summary>
	public int Capacity()
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		// Capacity is counted from array index 0, so origin is subtracted.
		return this.capacity - this.origin;
	}

	/// <summary>
	/// Sets the current size of this buffer in storage.
	/// </summary>
	/// <param name = "newCapacity">The new size in bytes.</param>
	/// <remarks>
	/// The size may not drop below the current length.
	/// If the new size differs from the total size,
	/// a new store will be created, and the
	/// old data will be copied into it.
	/// </remarks>
	public void SetCapacity(int newCapacity)
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		if (newCapacity != this.capacity)
		{
			if (!this.expandable)
			{
				// If we haven't been told we can expand, we can't
				throw new Exception();
			}
			if (newCapacity < this.end)
			{
				// Can't decrease into valid buffer area
				throw new ArgumentOutOfRangeException();
			}
			if (newCapacity > 0)
			{
				byte[] _newBuffer = new byte[newCapacity];
				// Copying starts at index 0, so bytes before origin keep their indexes.
				if (this.end > 0)
					System.Buffer.BlockCopy (this.buffer, 0, _newBuffer, 0, this.end);
				// A zero capacity leaves no array. That is only reachable when end is 0.
				this.buffer = _newBuffer;
			}
			else
			{
				// When setting to zero, no store should be reserved
				this.buffer = null;
			}
			this.capacity = newCapacity;
		}
	}

	/// <summary>
	/// Gets the length of the data within the stream.
	/// </summary>
	public override long GetLength()
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		return this.end - this.origin;
	}

	/// <summary>
	/// Gets the current position within the stream.
	/// </summary>
	public override long GetStreamPosition()
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		return this.position - this.origin;
	}

	/// <summary>
	/// Sets the position within the current stream.
	/// The position may not be set to a point before the beginning
	/// of the stream.  Its value has range 0 <-> int.MaxValue.
	/// </summary>
	public override void SetPosition(long value)
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		if (value < 0)
		{
			// No negative possitions
			throw new ArgumentOutOfRangeException();
		}
		// 2147483647 is int.MaxValue. A position past end is accepted: reads there return 0, and a
		// later write zero-fills the gap.
		if (value > 2147483647)
		{
			// stop overflow
			throw new ArgumentOutOfRangeException();
		}
		this.position = this.origin + (int)value;
	}

	/// <summary>
	/// Reads bytes from the current position of the stream.
	/// </summary>
	public override int Read(byte[] target, int offset, int count)
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		if (target == null)
		{
			// Safety, not real error
			throw new ArgumentNullException();
		}
		if (offset < 0)
		{
			// Safety, not real error
			throw new ArgumentOutOfRangeException();
		}
		if (count < 0)
		{
			// Safety, not real error
			throw new ArgumentOutOfRangeException();
		}
		if (target.Length - offset < count)
		{
			// Safety, not real error
			throw new ArgumentException();
		}

		// Jump ahead into the store
		int _nReadBytes = this.end - this.position;
		if (_nReadBytes > count) _nReadBytes = count;
		// This returns 0 at or past end, or when count is 0.
		if (_nReadBytes <= 0) return 0;

		// Copies of 8 bytes or fewer use a byte loop, last byte first, instead of BlockCopy. Both
		// give the same result.
		if (_nReadBytes <= 8)
		{
			int _ptr = _nReadBytes;
			while (--_ptr >= 0)
				target [offset + _ptr] = this.buffer [this.position + _ptr];
		}
		else
		{
			System.Buffer.BlockCopy (this.buffer, this.position, target, offset, _nReadBytes);
		}
		this.position += _nReadBytes;
		return _nReadBytes;
	}

	public override int ReadByte() 
	{
	    if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		if (this.position >= this.end)
			return -1;
		// At or past end this returns -1 without moving the position.
		return this.buffer [this.position++];
	}

	public override long Seek(long offset, int origin)
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		if (offset > 2147483647)
		{
			// stop overflow
			throw new ArgumentOutOfRangeException();
		}

		// Origin values 0, 1 and 2 mean begin, current and end. The returned value is the new
		// position relative to origin, as GetStreamPosition gives it.
		switch (origin)
		{
		case 0:
			// Offset is from beginning of stream
			if (offset < 0)
			{
				// Can't seek before beginning
				throw new IOException();
			}
			this.position = this.origin + (int)offset;
			break;

		case 1:
			// Offset is from current position
			if (offset + this.position < this.origin)
			{
				// Can't seek before beginning
				throw new IOException();
			}
			// The new position may lie past end, as with SetPosition.
			this.position += (int)offset;
			break;

		case 2:
			// Offset is from end of stream
			if (this.end + offset < this.origin)
			{
				// Can't seek before beginning
				throw new IOException();
			}
			this.position = this.end + (int)offset;
			break;

		default:
			// Unknown seek origin
			throw new ArgumentException();
		}
		return this.position - this.origin;
	}

	/// <summary>
	/// Sets the length of the stream.  This will expand or shrink the buffer as necessary.
	/// </summary>
	public override void SetLength(long value)
	{
		// Release clears writable, so a closed stream also fails here.
		if (!this.writable)
		{
			// reality check
			throw new Exception();
		}
		if (value > 2147483647)
		{
			// stop overflow
			throw new ArgumentOutOfRangeException();
		}
		// This keeps origin + value within int. With origin 10, the largest allowed value is
		// int.MaxValue - 10.
		if (value < 0 || value > int.MaxValue - this.origin)
		{
			// invalid Length
			throw new ArgumentOutOfRangeException();
		}
		int newEnd = this.origin + (int)value;
		// If we're expanding the buffer, attempt to do it and clear out the values
		if (!this.EnsureCapacity (newEnd))
		{
			// If no new array was allocated, stale bytes between the old and new end are zeroed. A
			// new array is already zero.
			if (newEnd > this.end)
			{
				System.Array.Clear (this.buffer, this.end, newEnd - this.end);
			}
		}
		// On shrinking, the old bytes stay in the array beyond end.
		this.end = newEnd;
		// If we've shrunk the thing we might have to readjust the position.
		if (this.position > newEnd)
		{
			// The position is clamped so it never lies past the new end after shrinking.
			this.position = newEnd;
		}
	}

	/// <summary>
	/// Returns a byte array of the stream store.
	/// </summary>
	public byte[] ToArray()
	{
		byte[] toReturn = new byte[end-origin];

		System.Buffer.BlockCopy(buffer, origin, toReturn, 0, end-origin);

		return toReturn;
	}
	
	public override void Write(byte[] source, int offset, int count)
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		if (!this.writable)
		{
			// If stream is not writeable, report this to the user
			throw new Exception();
		}
		if (source == null)
		{
			// Protect against random code, not real use
			throw new ArgumentNullException();
		}
		if (offset < 0)
		{
			// Protect against random code, not real use
			throw new ArgumentOutOfRangeException();
		}
		if (count < 0)
		{
			// Protect against random code, not real use
			throw new ArgumentOutOfRangeException();
		}
		if (source.Length - offset < count)
		{
			// Protect against random code, not real use
			throw new ArgumentException();
		}

		// Find end of write, expand store if necessary
		int _end = this.position + count;
		// A negative sum means position + count overflowed.
		if (_end < 0)
		{
			// overflow
			throw new IOException();
		}
		if (_end > this.end)
		{
			// A gap exists only after seeking past end, and it may hold bytes from an earlier,
			// longer length. With end 10, position 14 and count 2, bytes 10 to 15 are cleared and
			// 14 to 15 are then overwritten.
			bool _fClear = this.position > this.end;
			if (_end > this.capacity)
			{
				// A newly allocated array is zero-filled, so clearing is skipped.
				if (this.EnsureCapacity(_end))
					_fClear = false;
			}
			// Clear the gap between the old end and the write position
			if (_fClear)
			{
				System.Array.Clear (this.buffer, this.end, _end - this.end);
			}
			this.end = _end;
		}

		if (count <= 8)
		{
			int _ptr = count;
			while (--_ptr >= 0)
				this.buffer [this.position + _ptr] = source [offset + _ptr];
		}
		else
		{
			System.Buffer.BlockCopy (source, offset, this.buffer, this.position, count);
		}
		this.position = _end;
	}

	public override void WriteByte(byte value)
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		if (!this.writable)
		{
			// If stream is not writeable, report this to the user
			throw new Exception();
		}

		if (this.position >= this.end)
		{
			int _end = this.position + 1;
			bool _fClear = this.position > this.end;
			// EnsureCapacity grows only when _end exceeds capacity. When _end equals capacity, the
			// byte fits in the current store.
			if (_end >= this.capacity)
			{
				if (this.EnsureCapacity(_end))
					_fClear = false;
			}
			if (_fClear)
			{
				// Only the gap before position is cleared, because the byte at position is written
				// next.
				System.Array.Clear (this.buffer, this.end, this.position - this.end);
			}
			this.end = _end;
		}
		this.buffer [this.position++] = value;
	}

	#endregion

	#region Added value methods

	/// <summary>
	/// Writes the data of the store, from its beginning to its end, to a stream.
	/// </summary>
	public void WriteTo(System.IO.Stream stream)
	{
		if (!this.isOpen)
		{
			// If stream is closed, report this to the user
			throw new Exception();
		}
		if (stream == null)
		{
			throw new ArgumentNullException();
		}
		// This writes origin to end, whatever the current position.
		stream.Write(this.buffer, this.origin, this.end - this.origin);
	}

	/// <summary>
	/// Reads a 32-bit integer from the store and moves the position past it.
	/// </summary>
	/// <returns>the integer read</returns>
	internal int ReadInt32()
	{

		if (!isOpen) throw new Exception();
		// Position advances first. If that passes end, position is clamped to end and the read
		// throws, so the remaining bytes are consumed.
		int _start = (position += 4);
		if (_start > end)
		{
			position = end;
			throw new Exception ();
		}
		// Bytes at offsets 0, 1, 2 and 3 land in bits 16, 8, 0 and 24. For bytes 11 22 33 44 (hex)
		// the result is 0x44112233.
		int value = buffer[_start - 4] << 16 | buffer[_start - 3] << 8 | buffer[_start - 1] << 24 | buffer[_start - 2];
		return value;
	}

	#endregion
}
