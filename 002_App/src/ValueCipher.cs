/// <summary>
/// Turns an integer value and a 64-bit salt into an encrypted block through an ICodec. The value
/// and salt become big-endian bytes. EncryptBlocks derives codec.GetBlockSize() bytes from them
/// with FallbackKeyDerivation, overwrites the first 8 bytes with the value, passes the block with
/// the salt to KeySchedule.a, and encrypts it into an output of codec.GetKeySize() bytes.
/// </summary>
internal static class ValueCipher {
    public static byte[] SealValues(object value, ulong salt, ICodec codec) {
        byte[] keyBytes = ValueCipher.ToBytes(value);
        byte[] saltBytes = ValueCipher.ToBytes(salt);
        return ValueCipher.EncryptBlocks(keyBytes, saltBytes, codec);
    }
    public static byte[] EncryptBlocks(byte[] keyBytes, byte[] ivBytes, ICodec crypto) {
        // Keys under 8 bytes, such as a 4-byte int, use 200 iterations, and 8-byte keys use 1.
        int num = ValueCipher.GetIterationCount(keyBytes.Length);
        byte[] array = new FallbackKeyDerivation(keyBytes, ivBytes, num).GetBytes(crypto.GetBlockSize());
        System.Array.Clear(array, 0, 8);
        // The key is right-aligned in the first 8 bytes, so a 4-byte key lands in bytes 4..7 after
        // four zeros. A key longer than 8 bytes, or a block shorter than 8, makes these calls
        // throw.
        System.Buffer.BlockCopy(keyBytes, 0, array, 8 - keyBytes.Length, keyBytes.Length);
        // The length is rounded down to whole 4-byte words, so an 18-byte block passes 16.
        KeySchedule.a(array, 0, array.Length / 4 * 4, ivBytes);
        byte[] array2 = new byte[crypto.GetKeySize()];
        crypto.Transform(array, 0, array.Length, array2, 0);
        return array2;
    }
    private static int GetIterationCount(int keyLength) {
        if (keyLength >= 8) {
            return 1;
        }
        return 200;
    }
    public static byte[] ToBytes(object obj) {
        // Only int, uint, long and ulong are accepted; anything else, including short or null,
        // throws InvalidOperationException.
        if (obj is int) {
            return ValueCipher.ToBytes((int)obj);
        }
        if (obj is uint) {
            return ValueCipher.ToBytes((uint)obj);
        }
        if (obj is long) {
            return ValueCipher.ToBytes((long)obj);
        }
        if (obj is ulong) {
            return ValueCipher.ToBytes((ulong)obj);
        }
        throw new System.InvalidOperationException();
    }
    /// <summary>
    /// Most significant byte first, in two's complement for negatives: 0x01020304 gives 01 02 03
    /// 04, and -1 gives FF FF FF FF.
    /// </summary>
    private static byte[] ToBytes(int a) {
        byte[] array = new byte[4];
        array[3] = (byte)a;
        array[2] = (byte)(a >> 8);
        array[1] = (byte)(a >> 16);
        array[0] = (byte)(a >> 24);
        return array;
    }
    private static byte[] ToBytes(uint a) {
        byte[] array = new byte[4];
        array[3] = (byte)a;
        array[2] = (byte)(a >> 8);
        array[1] = (byte)(a >> 16);
        array[0] = (byte)(a >> 24);
        return array;
    }
    private static byte[] ToBytes(long a) {
        byte[] array = new byte[8];
        array[7] = (byte)a;
        array[6] = (byte)(a >> 8);
        array[5] = (byte)(a >> 16);
        array[4] = (byte)(a >> 24);
        array[3] = (byte)(a >> 32);
        array[2] = (byte)(a >> 40);
        array[1] = (byte)(a >> 48);
        array[0] = (byte)(a >> 56);
        return array;
    }
    private static byte[] ToBytes(ulong a) {
        byte[] array = new byte[8];
        array[7] = (byte)a;
        array[6] = (byte)(a >> 8);
        array[5] = (byte)(a >> 16);
        array[4] = (byte)(a >> 24);
        array[3] = (byte)(a >> 32);
        array[2] = (byte)(a >> 40);
        array[1] = (byte)(a >> 48);
        array[0] = (byte)(a >> 56);
        return array;
    }
}
