namespace CyteTro
{
    using System;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// The main window's clipboard encoding: cell data goes on the clipboard XORed with the
    /// window's key, as Base64 text.
    /// </summary>
    internal static class ClipboardCodec
    {
        internal static string Encode(byte[] data, string key)
        {
            return Convert.ToBase64String(Xor(data, key));
        }

        internal static byte[] Decode(string text, string key)
        {
            return Xor(Convert.FromBase64String(text), key);
        }

        /// <summary>
        /// XORs the data with the key's UTF-8 bytes, repeated; applying it twice gives the data back.
        /// </summary>
        private static byte[] Xor(byte[] data, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            return data.Select((value, index) => (byte)(value ^ keyBytes[index % keyBytes.Length])).ToArray();
        }
    }
}
