using System.Linq;
using System.Security.Cryptography;
using Xunit;

public class CipherTests
{
    [Fact]
    public void TheCascadeChainsAcrossCallsAndRefusesAPartBlock()
    {
        byte[] key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
        byte[] iv = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();
        byte[] data = new byte[48];
        Aes aes = Aes.Create();
        aes.KeySize = 128;
        ICryptoTransform encryptor = new CascadeCipher(aes).CreateEncryptor(key, iv);

        byte[] whole = encryptor.TransformFinalBlock(data, 0, 48);
        byte[] chunked = new byte[48];
        encryptor.TransformBlock(data, 0, 16, chunked, 0);
        encryptor.TransformBlock(data, 16, 16, chunked, 16);
        encryptor.TransformFinalBlock(data, 32, 16).CopyTo(chunked, 32);

        Assert.Equal(whole, chunked);
        Assert.NotEqual(whole.Take(16), whole.Skip(16).Take(16));
        Assert.Equal(data, new CascadeCipher(aes).CreateDecryptor(key, iv).TransformFinalBlock(whole, 0, 48));
        Assert.Throws<CryptographicException>(() => encryptor.TransformFinalBlock(data, 0, 20));
    }
}
