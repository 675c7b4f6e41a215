/*
 * Keeps a byte sequence in a SecureString, storing each byte as one char shifted up by one. A read
 * copies the whole string into unmanaged memory, reads one UTF-16 unit, then zeroes and frees that
 * memory. A write past the end first pads the gap with encoded zero bytes.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

internal sealed class SecureStringBuffer : IByteAccessor, System.IDisposable
{
	public SecureStringBuffer()
	{
		this.storage = new System.Security.SecureString();
	}
	private SecureString storage;
	public int Length
	{
		get
		{
			return this.storage.Length;
		}
	}
	public IByteAccessor CreateNew()
	{
		return new SecureStringBuffer();
	}
	public void TryReadByte(int index, out byte value)
	{
		if (index < 0 || index >= this.Length)
		{
			throw new ArgumentOutOfRangeException();
		}
		IntPtr pointer = IntPtr.Zero;
		char character = '\0';
		try
		{
			pointer = Marshal.SecureStringToGlobalAllocUnicode(this.storage);
			// Each UTF-16 char takes two bytes, so the char at index 3 is read from offset 6.
			character = (char)Marshal.ReadInt16(pointer, index * 2);
			value = SecureStringBuffer.Decode(character, index);
		}
		finally
		{
			character = '\0';
			if (pointer != IntPtr.Zero)
			{
				Marshal.ZeroFreeGlobalAllocUnicode(pointer);
			}
		}
	}
	public void UpdateByte(int index, ref byte value)
	{
		// Writing index 5 into a buffer of length 3 appends encoded zeros at positions 3 and 4,
		// then appends the value at position 5.
		int length = this.storage.Length;
		while (true)
		{
			if (length > index)
			{
				this.storage.SetAt(index, SecureStringBuffer.Encode(value, index));
				return;
			}
			if (length == index)
			{
				this.storage.AppendChar(SecureStringBuffer.Encode(value, length));
				return;
			}
			this.storage.AppendChar(SecureStringBuffer.Encode(0, length));
			length++;
		}
	}
	private static char Encode(byte value, int index)
	{
		// Byte 0 is stored as char 1 and byte 255 as char 256; Decode subtracts the one again.
		return (char)(value + 1);
	}
	private static byte Decode(char value, int index)
	{
		return (byte)(value - 1);
	}
	public void Clear()
	{
		this.storage.Clear();
	}
	public void Dispose()
	{
		this.storage.Dispose();
		this.storage = null;
	}
}
