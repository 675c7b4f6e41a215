/*
 * Turns an integer value and a salt into an output buffer. The value becomes big-endian bytes,
 * which seed a derived key together with the salt. The value is then written into the key's first
 * eight bytes, the key goes through BlockMixer.a, and the cipher writes the result.
 */
using System;

internal static class PayloadCodec {
    /// <summary>
    /// The salt is serialized big-endian like the value, so it always contributes eight bytes.
    /// </summary>
    public static byte[] Encode(object value, ulong salt, ICipher cipher) => PayloadCodec.Transform(PayloadCodec.ToBytes(value), PayloadCodec.UInt64ToBytes(salt), cipher);

    public static byte[] Transform(byte[] data, byte[] salt, ICipher cipher) {
        // Eight-byte inputs use 1 round and four-byte inputs use 200.
        int rounds = PayloadCodec.GetRounds(data.Length);
        byte[] key = new KeyDeriver(data, salt, rounds).GetBytes(cipher.bADfXa());
        Array.Clear(key, 0, 8);
        // Right-aligns the value in the cleared first eight bytes, so a four-byte int lands at
        // offsets 4 to 7 behind four zeros; data longer than eight bytes gives a negative offset
        // and BlockCopy throws.
        Buffer.BlockCopy(data, 0, key, 8 - data.Length, data.Length);
        // The length is rounded down to a multiple of four, so 30 becomes 28.
        BlockMixer.a(key, 0, key.Length / 4 * 4, salt);
        byte[] output = new byte[cipher.bADfXb()];
        cipher.bADfXa(key, 0, key.Length, output, 0);
        return output;
    }

    private static int GetRounds(int length) {
        if (length >= 8) {
            return 1;
        }
        return 200;
    }

    /// <summary>
    /// Any type other than these four, null included, throws.
    /// </summary>
    public static byte[] ToBytes(object value) {
        if (value is int intValue) {
            return PayloadCodec.Int32ToBytes(intValue);
        }
        if (value is uint uintValue) {
            return PayloadCodec.UInt32ToBytes(uintValue);
        }
        if (value is long longValue) {
            return PayloadCodec.Int64ToBytes(longValue);
        }
        if (value is ulong ulongValue) {
            return PayloadCodec.UInt64ToBytes(ulongValue);
        }
        throw new InvalidOperationException();
    }

    private static byte[] Int32ToBytes(int a) {
        byte[] b = new byte[4];
        // Bytes are big-endian, so 0x01020304 yields {1, 2, 3, 4}.
        b[3] = (byte)a;
        b[2] = (byte)(a >> 8);
        b[1] = (byte)(a >> 16);
        b[0] = (byte)(a >> 24);
        return b;
    }

    private static byte[] UInt32ToBytes(uint a) {
        byte[] b = new byte[4];
        b[3] = (byte)a;
        b[2] = (byte)(a >> 8);
        b[1] = (byte)(a >> 16);
        b[0] = (byte)(a >> 24);
        return b;
    }

    private static byte[] Int64ToBytes(long a) {
        byte[] b = new byte[8];
        b[7] = (byte)a;
        b[6] = (byte)(a >> 8);
        b[5] = (byte)(a >> 16);
        b[4] = (byte)(a >> 24);
        b[3] = (byte)(a >> 32);
        b[2] = (byte)(a >> 40);
        b[1] = (byte)(a >> 48);
        b[0] = (byte)(a >> 56);
        return b;
    }

    private static byte[] UInt64ToBytes(ulong a) {
        byte[] b = new byte[8];
        b[7] = (byte)a;
        b[6] = (byte)(a >> 8);
        b[5] = (byte)(a >> 16);
        b[4] = (byte)(a >> 24);
        b[3] = (byte)(a >> 32);
        b[2] = (byte)(a >> 40);
        b[1] = (byte)(a >> 48);
        b[0] = (byte)(a >> 56);
        return b;
    }
}
