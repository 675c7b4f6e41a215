/*
 * Provides an in-memory stream over a byte array. The array is either allocated and grown by the
 * stream (the capacity constructor) or supplied by the caller and fixed in size. The content spans
 * m_origin up to m_end, while m_pos is an absolute array index. Position, Length, Seek and
 * SetPosition convert between that index and positions relative to m_origin. A write past m_end
 * extends the content, growing the array through EnsureCapacity and SetCapacity where allowed and
 * zero-filling any gap left by seeking beyond the end. Once ReleaseResources runs with disposing
 * set, members that check m_readable or m_writeable throw.
 */
using System;
using System.IO;

internal sealed class BufferStream : ByteStreamBase, IDisposable
{
    /// <summary>
    /// The backing array can be replaced by SetCapacity, so an array obtained from GetBuffer can go
    /// stale after a write that grows the stream.
    /// </summary>
    private byte[] m_buffer;
    /// <summary>
    /// m_pos and m_end are absolute indexes into m_buffer, and m_pos may sit past m_end after a
    /// seek.
    /// </summary>
    private int m_origin, m_pos, m_end;
    private int m_capacity;
    /// <summary>
    /// Only the capacity constructor sets this. Both array-wrapping constructors leave it false, so
    /// SetCapacity throws for them whenever the capacity would change.
    /// </summary>
    private bool m_expandable;
    private bool m_finished_writing;
    private bool m_readable;
    private bool m_writeable;

    #region Constructors

    public BufferStream(int capacity)
    {
        if (capacity < 0) throw new ArgumentOutOfRangeException();
        m_buffer = new byte[capacity];
        m_capacity = capacity;
        m_expandable = true;
        m_writeable = true;
        m_origin = 0;
        m_readable = true;
    }

    public BufferStream(byte[] buffer, bool writable)
    {
        if (buffer == null) throw new ArgumentNullException();
        m_buffer = buffer;
        m_end = m_capacity = buffer.Length;
        m_writeable = writable;
        m_origin = 0;
        m_readable = true;
    }

    /// <summary>
    /// Exposes buffer[index..index+count) as the stream, with m_origin as position zero; for
    /// example, index 4 and count 6 give m_origin 4 and m_end 10.
    /// </summary>
    public BufferStream(byte[] buffer, int index, int count, bool writable)
    {
        if (buffer == null) throw new ArgumentNullException();
        if (index < 0) throw new ArgumentOutOfRangeException();
        if (count < 0) throw new ArgumentOutOfRangeException();
        // Comparing buffer.Length - index with count avoids computing index + count, which could
        // overflow.
        if (buffer.Length - index < count) throw new ArgumentException();
        m_buffer = buffer;
        m_origin = m_pos = index;
        m_end = m_capacity = m_pos + count;
        m_writeable = writable;
        m_expandable = false;
        m_readable = true;
    }

    #endregion Constructors

    public override bool CanRead => m_readable;

    public override bool CanSeek => m_readable;

    public override bool CanWrite => m_writeable;

    /// <summary>
    /// On the first call only, disposing turns off reading, writing and growth; m_buffer itself is
    /// kept.
    /// </summary>
    protected override void ReleaseResources(bool disposing)
    {
        if (!m_finished_writing)
        {
            if (disposing)
            {
                m_readable = false;
                m_writeable = false;
                m_expandable = false;
            }
            m_finished_writing = true;
        }
    }

    private bool EnsureCapacity(int value)
    {
        // A negative target, for example from m_pos + 1 overflowing in WriteByte, raises
        // IOException.
        if (value < 0) throw new IOException();
        if (value > m_capacity)
        {
            // The new capacity is the largest of the request, 256 and double the current capacity:
            // capacity 300 with request 301 gives 600, and capacity 0 with request 10 gives 256.
            // Returns true only when a new, already zeroed array was allocated, which lets callers
            // skip zero-filling.
            int newCapacity = value;
            if (newCapacity < 256) newCapacity = 256;
            if (newCapacity < m_capacity * 2) newCapacity = m_capacity * 2;
            SetCapacity(newCapacity);
            return true;
        }
        return false;
    }

    public override void Flush()
    {
    }

    internal byte[] GetBuffer()
    {
        return m_buffer;
    }

    internal void GetBounds(out int origin, out int end)
    {
        if (!m_readable)
            throw new Exception();
        origin = m_origin;
        end = m_end;
    }

    internal int GetPosition()
    {
        if (!m_readable)
            throw new Exception();
        return m_pos;
    }

    /// <summary>
    /// Advances by the requested count or the bytes remaining, whichever is smaller, never by less
    /// than zero.
    /// </summary>
    public int Skip(int count)
    {
        if (!m_readable) throw new Exception();

        int n = m_end - m_pos;
        if (n > count) n = count;
        if (n < 0) n = 0;

        m_pos += n;
        return n;
    }

    public int GetCapacity()
    {
        if (!m_readable) throw new Exception();
        return m_capacity - m_origin;
    }

    public void SetCapacity(int value)
    {
        if (!m_readable)
            throw new Exception();

        // Throws when the stream is not expandable even if the value is larger, and refuses any
        // value below m_end so content is never cut off.
        if (value != m_capacity)
        {
            if (!m_expandable)
                throw new Exception();

            if (value < m_end)
                throw new ArgumentOutOfRangeException();

            if (value > 0)
            {
                byte[] newBuffer = new byte[value];
                // Copies from index 0 up to m_end, so bytes before m_origin carry over as well.
                if (m_end > 0) Buffer.BlockCopy(m_buffer, 0, newBuffer, 0, m_end);
                m_buffer = newBuffer;
            }
            else
            {
                m_buffer = null;
            }
            m_capacity = value;
        }
    }

    public override long Length
    {
        get
        {
            if (!m_readable) throw new Exception();
            return m_end - m_origin;
        }
    }

    public override long Position
    {
        get
        {
            if (!m_readable) throw new Exception();
            return m_pos - m_origin;
        }
    }

    public override void SetPosition(long value)
    {
        if (!m_readable) throw new Exception();
        if (value < 0) throw new ArgumentOutOfRangeException();
        if (value > int.MaxValue) throw new ArgumentOutOfRangeException();
        // May put m_pos past m_end; reads then return nothing and the next write zero-fills the
        // gap.
        m_pos = m_origin + (int)value;
    }

    public byte[] ToArray()
    {
        byte[] copy = new byte[m_end - m_origin];
        Buffer.BlockCopy(m_buffer, m_origin, copy, 0, m_end - m_origin);
        return copy;
    }

    public override int Read(byte[] buffer, int index, int count)
    {
        if (!m_readable) throw new Exception();
        if (buffer == null) throw new ArgumentNullException();
        if (index < 0) throw new ArgumentOutOfRangeException();
        if (count < 0) throw new ArgumentOutOfRangeException();
        if (buffer.Length - index < count) throw new ArgumentException();

        int n = m_end - m_pos;
        if (n > count) n = count;
        if (n <= 0) return 0;

        // Runs of up to eight bytes are copied in a loop from the last byte back to the first and
        // longer runs with Buffer.BlockCopy; both yield the same bytes.
        if (n <= 8)
        {
            int byteCount = n;
            while (--byteCount >= 0)
            {
                buffer[index + byteCount] = m_buffer[m_pos + byteCount];
            }
        }
        else
        {
            Buffer.BlockCopy(m_buffer, m_pos, buffer, index, n);
        }
        m_pos += n;
        return n;
    }

    public override int ReadByte()
    {
        if (!m_readable) throw new Exception();
        if (m_pos >= m_end) return -1;
        return m_buffer[m_pos++];
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
        if (!m_readable) throw new Exception();
        // Each origin case rejects a result before m_origin; for example, with m_origin 4 and
        // m_pos 6, Seek(-3, Current) throws because 3 is less than 4.
        if (offset > int.MaxValue) throw new ArgumentOutOfRangeException();
        switch (origin)
        {
            case System.IO.SeekOrigin.Begin:
                if (offset < 0) throw new IOException();
                m_pos = m_origin + (int)offset;
                break;

            case System.IO.SeekOrigin.Current:
                if (offset + m_pos < m_origin) throw new IOException();
                m_pos += (int)offset;
                break;

            case System.IO.SeekOrigin.End:
                if (m_end + offset < m_origin) throw new IOException();
                m_pos = m_end + (int)offset;
                break;

            default:
                throw new ArgumentException();
        }
        return m_pos - m_origin;
    }

    public override void SetLength(long value)
    {
        if (!m_writeable) throw new Exception();
        if (value > int.MaxValue) throw new ArgumentOutOfRangeException();
        if (value < 0 || value > int.MaxValue - m_origin) throw new ArgumentOutOfRangeException();
        int newEnd = m_origin + (int)value;
        // When the array was reused and the stream grows, the bytes between the old and new end
        // are cleared because they may still hold earlier content; for example, SetLength(4)
        // followed by SetLength(8) clears indexes 4 to 7.
        if (!EnsureCapacity(newEnd) && newEnd > m_end)
        {
            System.Array.Clear(m_buffer, m_end, newEnd - m_end);
        }
        m_end = newEnd;
        if (m_pos > newEnd) m_pos = newEnd;
    }

    public override void Write(byte[] buffer, int index, int count)
    {
        if (!m_readable) throw new Exception();
        if (!m_writeable) throw new Exception();
        if (buffer == null) throw new ArgumentNullException();
        if (index < 0) throw new ArgumentOutOfRangeException();
        if (count < 0) throw new ArgumentOutOfRangeException();
        if (buffer.Length - index < count) throw new ArgumentException();

        int i = m_pos + count;
        if (i < 0) throw new IOException();

        if (i > m_end)
        {
            // A gap exists only when a seek left m_pos beyond m_end. For example, with end 5 and
            // pos 8, writing 2 bytes clears indexes 5 to 9 and sets end to 10 before copying into
            // 8 and 9.
            bool mustZero = m_pos > m_end;
            if (i > m_capacity)
            {
                if (EnsureCapacity(i)) mustZero = false;
            }
            if (mustZero) System.Array.Clear(m_buffer, m_end, i - m_end);
            m_end = i;
        }

        if (count <= 8)
        {
            int byteCount = count;
            while (--byteCount >= 0) m_buffer[m_pos + byteCount] = buffer[index + byteCount];
        }
        else
        {
            Buffer.BlockCopy(buffer, index, m_buffer, m_pos, count);
        }

        m_pos = i;
    }

    public override void WriteByte(byte value)
    {
        if (!m_readable) throw new Exception();
        if (!m_writeable) throw new Exception();
        // Only the gap m_end..m_pos is cleared, because the byte at m_pos is written next.
        if (m_pos >= m_end)
        {
            int i = m_pos + 1;
            bool mustZero = m_pos > m_end;
            if (i >= m_capacity)
            {
                if (EnsureCapacity(i)) mustZero = false;
            }
            if (mustZero) System.Array.Clear(m_buffer, m_end, m_pos - m_end);
            m_end = i;
        }
        m_buffer[m_pos++] = value;
    }

    public void WriteTo(Stream stream)
    {
        if (!m_readable) throw new Exception();
        if (stream == null) throw new ArgumentNullException();
        // Writes all content from m_origin to m_end regardless of m_pos.
        stream.Write(m_buffer, m_origin, m_end - m_origin);
    }

    /// <summary>
    /// Advances m_pos by four before checking bounds, and on overrun leaves m_pos at m_end and
    /// throws. The fourth byte becomes the highest, followed by the first, second and third, so
    /// bytes 01 02 03 04 give 0x04010302.
    /// </summary>
    internal int ReadInt32()
    {
        if (!m_readable) throw new Exception();
        m_pos += 4;
        int pos = m_pos;
        if (pos > m_end)
        {
            m_pos = m_end;
            throw new Exception();
        }
        return m_buffer[pos - 4] << 16 | m_buffer[pos - 3] << 8 | m_buffer[pos - 1] << 24 | m_buffer[pos - 2];
    }
}
