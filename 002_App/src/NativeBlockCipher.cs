/*
 * Runs a native public-key block transform through the CNG (BCrypt) API behind the ICodec
 * interface. Create checks platform support and runs the constructor, which opens an algorithm
 * provider and imports a key blob built from the options' primary and secondary values; it returns
 * null instead of throwing. Transform then pads each input into a reused buffer, runs the native
 * call and copies the tail of the result out. Dispose releases both native handles.
 */
using System;
using System.Runtime.InteropServices;

internal sealed partial class NativeBlockCipher : ICodec, IDisposable
{
	protected NativeMethods.AlgorithmHandle AlgorithmHandle;

	protected NativeMethods.CipherKeyHandle CipherHandle;

	protected int BlockSize;

	private int inputBlockSize;

	private int outputBlockSize;

	private byte[] inputBuffer;

	private byte[] outputBuffer;

	private bool buffersReady;

	protected NativeBlockCipher(bool forEncryption, ExtractionOptions options)
	{
		if (options == null)
		{
			throw new ArgumentNullException(StringResolver.GetString(1913261791));
		}
		// The primary value's bit length sets every size, and the input and output sizes swap with
		// direction: for 2048 bits, encryption takes 255 bytes in and gives 256 out, and
		// decryption does the reverse.
		int bitLength = options.GetPrimary().GetBitLength();
		this.BlockSize = GetByteLength(bitLength);
		this.SetInputBlockSize(NativeBlockCipher.GetInputSize(bitLength, forEncryption));
		this.SetOutputBlockSize(NativeBlockCipher.GetOutputSize(bitLength, forEncryption));
		NativeMethods.Check(NativeMethods.OpenAlgorithmProvider(out this.AlgorithmHandle, StringResolver.GetString(1913259806), 0u));
		string blobType;
		byte[] keyBlob = GetAlgorithmName(options, out blobType);
		NativeMethods.Check(NativeMethods.ImportKeyPair(this.AlgorithmHandle, IntPtr.Zero, blobType, IntPtr.Zero, out this.CipherHandle, keyBlob, keyBlob.Length, 64u));
	}

	/// <summary>
	/// This flag is shared by all instances, so after one failed check or construction every later
	/// Create returns null without trying again.
	/// </summary>
	private static bool isAvailable = true;

	public static NativeBlockCipher Create(bool forEncryption, ExtractionOptions options)
	{
		if (!isAvailable)
		{
			return null;
		}
		if (!PlatformSupport.IsCngAvailable())
		{
			isAvailable = false;
			return null;
		}
		// A constructor failure is caught below, so callers see null and never the exception.
		NativeBlockCipher cipher = null;
		try
		{
			cipher = new NativeBlockCipher(forEncryption, options);
		}
		catch
		{
			if (cipher != null)
			{
				cipher.Dispose();
			}
			isAvailable = false;
			return null;
		}
		return cipher;
	}

	public int GetBlockSize()
	{
		return this.inputBlockSize;
	}

	private void SetInputBlockSize(int size)
	{
		inputBlockSize = size;
	}

	public int GetKeySize()
	{
		return this.outputBlockSize;
	}

	private void SetOutputBlockSize(int size)
	{
		outputBlockSize = size;
	}

	private static int GetInputSize(int bitLength, bool forEncryption)
	{
		if (forEncryption)
		{
			// The input side is one byte short of the full length, so an encryption input block is
			// always shorter than BlockSize (1024 bits gives 127).
			return (bitLength - 1) / 8;
		}
		return (bitLength + 7) / 8;
	}

	private static int GetOutputSize(int bitLength, bool forEncryption)
	{
		if (forEncryption)
		{
			return (bitLength + 7) / 8;
		}
		return (bitLength - 1) / 8;
	}

	private static int GetByteLength(int bitLength)
	{
		return (bitLength + 7) / 8;
	}

	private void EnsureBuffers()
	{
		if (!buffersReady)
		{
			inputBuffer = new byte[BlockSize];
			outputBuffer = new byte[BlockSize];
			buffersReady = true;
		}
	}

	public int Transform(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
	{
		EnsureBuffers();
		byte[] array = inputBuffer;
		// num is the count of leading zero bytes. With BlockSize 256 and length 255, one zero
		// precedes the data. A length above BlockSize makes num negative, and BlockCopy throws.
		int num = array.Length - length;
		if (num > 0)
		{
			Array.Clear(array, 0, num);
		}
		Buffer.BlockCopy(input, inputOffset, array, num, length);
		int written;
		NativeMethods.Check(NativeMethods.Encrypt(CipherHandle, array, array.Length, IntPtr.Zero, outputBuffer, BlockSize, out written, 1));
		int size = GetKeySize();
		// Only the last GetKeySize bytes of the native result are kept. If 256 bytes are written
		// and the output size is 255, start is 1 and the leading byte is dropped.
		int start = written - size;
		Buffer.BlockCopy(outputBuffer, start, output, outputOffset, size);
		return size;
	}

	protected byte[] GetAlgorithmName(ExtractionOptions options, out string blobType)
	{
		blobType = StringResolver.GetString(1913259976);
		return NativeBlockCipher.BuildKeyBlob(options);
	}

	protected static byte[] BuildKeyBlob(ExtractionOptions options)
	{
		int headerSize = Marshal.SizeOf(typeof(NativeMethods.KeyBlobStruct));
		// The blob is the header struct, then the secondary value's bytes, then the primary's, and
		// the header's size fields hold those same two lengths.
		byte[] array = new byte[headerSize + options.GetSecondary().GetByteLength() + options.GetPrimary().GetByteLength()];
		NativeMethods.KeyBlobStruct header = default(NativeMethods.KeyBlobStruct);
		header.Magic = 826364754u;
		header.BitLength = options.GetPrimary().GetBitLength();
		header.PublicExpSize = options.GetSecondary().GetByteLength();
		header.ModulusSize = options.GetPrimary().GetByteLength();
		NativeBlockCipher.WriteHeader(header, array, 0);
		int offset = headerSize;
		offset += options.GetSecondary().WriteTo(array, offset);
		offset += options.GetPrimary().WriteTo(array, offset);
		return array;
	}

	public void Dispose()
	{
		if (this.AlgorithmHandle != null)
		{
			// Each handle is set to null after release, so a second Dispose does nothing.
			this.AlgorithmHandle.Dispose();
			this.AlgorithmHandle = null;
		}
		if (this.CipherHandle != null)
		{
			this.CipherHandle.Dispose();
			this.CipherHandle = null;
		}
	}
}
