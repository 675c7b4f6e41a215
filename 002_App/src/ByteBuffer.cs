/*
 * Growable byte store behind the IByteAccessor interface, keeping every byte in a list with a
 * one-up shift applied on write and undone on read. UpdateByte writes at any non-negative index
 * and pads any gap with encoded zeros, while TryReadByte reads back only indices that already
 * exist.
 */
using System;
using System.Collections.Generic;

internal sealed partial class ByteBuffer : IByteAccessor, IDisposable
{
    private List<byte> buffer = new List<byte>();

    public ByteBuffer()
    {
    }

    public int Count
    {
        get
        {
            return buffer.Count;
        }
    }

    public void Clear()
    {
        buffer.Clear();
    }

    public IByteAccessor CreateNew()
    {
        return new ByteBuffer();
    }

    public void Dispose()
    {
        Clear();
        buffer = null;
    }

    /// <summary>
    /// Stored shifted by one, as SecureStringBuffer stores them; byte 255 wraps to 0 and back.
    /// </summary>
    private static byte EncodeByte(byte value, int index)
    {
        return (byte)(value + 1);
    }

    private static byte DecodeByte(byte value, int index)
    {
        return (byte)(value - 1);
    }

    public void TryReadByte(int index, out byte value)
    {
        value = DecodeByte(buffer[index], index);
    }

    /// <summary>
    /// Overwrites when index is below Count, otherwise appends; with Count 2, index 4 and value 7
    /// it adds encoded zeros at 2 and 3, then stores 8 at 4, leaving Count 5.
    /// </summary>
    public void UpdateByte(int index, ref byte value)
    {
        int position = buffer.Count;
        while (true)
        {
            if (position > index)
            {
                buffer[index] = EncodeByte(value, index);
                break;
            }
            if (position == index)
            {
                buffer.Add(EncodeByte(value, position));
            }
            else
            {
                buffer.Add(EncodeByte(0, position));
                position++;
                continue;
            }
            break;
        }
    }
}
