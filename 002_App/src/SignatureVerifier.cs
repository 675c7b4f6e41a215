/*
 * Checks a signature by recomputing it. Verify lazily builds one shared public key from a stored
 * modulus and exponent 65537, passes the data, salt and that key to ValueCipher.SealValues, and
 * compares the result with the given signature byte by byte. Initialization runs once under a
 * lock, and every later call reuses the key.
 */
using System;
using System.Threading;

internal static class SignatureVerifier
{
	private static RsaPublicKey publicKey;

	private static bool initialized;

	private static readonly BigInteger PublicExponent = BigInteger.ValueOf(65537uL);

	private static readonly byte[] Modulus = LoadModulus();

	private static readonly object SyncRoot = new object();

	private static void EnsureInitialized()
	{
		// The unlocked test skips the lock once the key is set. The second test inside the lock
		// stops two racing threads from both building it, and initialized is written only after
		// publicKey.
		if (initialized)
		{
			return;
		}
		object syncObject = SyncRoot;
		Monitor.Enter(syncObject);
		try
		{
			if (initialized)
			{
				return;
			}
			BigInteger modulus = new BigInteger(1, Modulus);
			ExtractionOptions options = new ExtractionOptions(false, modulus, PublicExponent);
			publicKey = new RsaPublicKey(true, options, false);
			initialized = true;
		}
		finally
		{
			Monitor.Exit(syncObject);
		}
	}

	private static byte[] LoadModulus()
	{
		return null;
	}

	public static bool Verify(object data, byte[] signature, ulong salt)
	{
		// A null signature or null data yields false, not an exception.
		if (signature == null)
		{
			return false;
		}
		if (data == null)
		{
			return false;
		}
		SignatureVerifier.EnsureInitialized();
		byte[] expected = ValueCipher.SealValues(data, salt, (ICodec)publicKey);
		return BytesEqual(signature, expected);
	}

	private static bool BytesEqual(byte[] first, byte[] second)
	{
		// Different lengths fail at once. Otherwise the loop returns false at the first byte that
		// differs.
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Only int, uint, long and ulong are accepted. Null or any other type throws
	/// InvalidOperationException.
	/// </summary>
	private static byte[] ToBytes(object value)
	{
		if (value != null)
		{
			if (value is int)
			{
				return SignatureVerifier.GetBytes((int)value);
			}
			if (value is uint)
			{
				return SignatureVerifier.GetBytes((uint)value);
			}
			if (value is long)
			{
				return SignatureVerifier.GetBytes((long)value);
			}
			if (value is ulong)
			{
				return SignatureVerifier.GetBytes((ulong)value);
			}
		}
		throw new InvalidOperationException();
	}

	private static byte[] GetBytes(int value)
	{
		// Bytes are little-endian, lowest first, so 0x01020304 becomes 04 03 02 01. The other
		// three overloads use the same order.
		byte[] array = new byte[4];
		array[0] = (byte)value;
		array[1] = (byte)(value >> 8);
		array[2] = (byte)(value >> 16);
		array[3] = (byte)(value >> 24);
		return array;
	}

	private static byte[] GetBytes(uint value)
	{
		byte[] array = new byte[4];
		array[0] = (byte)value;
		array[1] = (byte)(value >> 8);
		array[2] = (byte)(value >> 16);
		array[3] = (byte)(value >> 24);
		return array;
	}

	private static byte[] GetBytes(long value)
	{
		byte[] array = new byte[8];
		array[0] = (byte)value;
		array[1] = (byte)(value >> 8);
		array[2] = (byte)(value >> 16);
		array[3] = (byte)(value >> 24);
		array[4] = (byte)(value >> 32);
		array[5] = (byte)(value >> 40);
		array[6] = (byte)(value >> 48);
		array[7] = (byte)(value >> 56);
		return array;
	}

	private static byte[] GetBytes(ulong value)
	{
		byte[] array = new byte[8];
		array[0] = (byte)value;
		array[1] = (byte)(value >> 8);
		array[2] = (byte)(value >> 16);
		array[3] = (byte)(value >> 24);
		array[4] = (byte)(value >> 32);
		array[5] = (byte)(value >> 40);
		array[6] = (byte)(value >> 48);
		array[7] = (byte)(value >> 56);
		return array;
	}
}
