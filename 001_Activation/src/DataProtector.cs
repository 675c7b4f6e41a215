using System;
using System.Security.Cryptography;

internal static class DataProtector {
	private static readonly byte[] entropy;

	public static byte[] Protect(byte[] data, DataProtectionScope scope)
	{
		return ProtectedData.Protect(data, entropy, scope);
	}

	public static byte[] Unprotect(byte[] data, DataProtectionScope scope)
	{
		return ProtectedData.Unprotect(data, entropy, scope);
	}

	/// <summary>
	/// The licence feature mask of a feature number: feature n is bit n - 1, and 0 has no bit, so
	/// BitLength turns a mask back into its number.
	/// </summary>
	public static uint ToFeatureMask(uint featureId)
	{
		return featureId == 0 ? 0u : 1u << (int)(featureId - 1);
	}

	/// <summary>
	/// Bits needed to hold value, 0 for 0; 0x1234 gives 13.
	/// </summary>
	public static int BitLength(uint value)
	{
		if (value == 0)
		{
			return 0;
		}
		int bits = 0;
		if ((value & 0xFFFF0000u) != 0)
		{
			value >>= 16;
			bits += 16;
		}
		if ((value & 0xFF00u) != 0)
		{
			value >>= 8;
			bits += 8;
		}
		if ((value & 0xF0u) != 0)
		{
			value >>= 4;
			bits += 4;
		}
		if ((value & 0xCu) != 0)
		{
			value >>= 2;
			bits += 2;
		}
		if ((value & 2u) != 0)
		{
			bits++;
		}
		return bits + 1;
	}

	static DataProtector()
	{
		Random random = new Random();
		// Entropy (64 to 127 bytes) is new each run, so data only unprotects within the run that
		// protected it.
		entropy = new byte[random.Next(64, 128)];
		using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
		{
			generator.GetBytes(entropy);
		}
	}
}
