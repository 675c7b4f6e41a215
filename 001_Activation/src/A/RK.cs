namespace A
{
    using System;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// The main window's argument check, byte comparison and clipboard encoding: cell data goes
    /// on the clipboard XORed with the window's key, as Base64 text.
    /// </summary>
    internal static class RK
    {
        internal static void J<T>(T value, string name)
        {
            ArgumentGuard.NotNull(value, name);
        }

        internal static bool J(byte[] first, byte[] second)
        {
            return first == second || (first != null && second != null && first.SequenceEqual(second));
        }

        internal static string J(byte[] data, string key, bool insertLineBreaks)
        {
            return Convert.ToBase64String(F(data, key), insertLineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None);
        }

        internal static byte[] V(string text)
        {
            return Convert.FromBase64String(text);
        }

        /// <summary>
        /// XORs the data with the key's UTF-8 bytes, repeated; applying it twice gives the data back.
        /// </summary>
        internal static byte[] F(byte[] data, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            return data.Select((value, index) => (byte)(value ^ keyBytes[index % keyBytes.Length])).ToArray();
        }
    }
}
