/*
 * Uses the same pattern as ConstantPool with a different resource name: an embedded resource is
 * decoded once in the static constructor, and strings are then handed out by byte offset. Get
 * reads the same 1-, 2- or 4-byte length prefix as ConstantPool.CopyBlock. It decodes that many
 * bytes as UTF-16LE and interns the result.
 */
using System;
using System.IO;
using System.Reflection;

namespace CyteTro
{
    internal sealed class StringPool
    {
        internal static readonly byte[] data;

        static StringPool()
        {
            if (StringPool.data == null)
            {
                string text = "SGFhdGhpQ2FybmF0aWMk";
                byte[] array = Convert.FromBase64String(text);
                text = System.Text.Encoding.UTF8.GetString(array, 0, array.Length);
                System.IO.Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
                StringPool.data = ResourceDecoder.Decode(97L, manifestResourceStream);
            }
        }

        public StringPool()
        {
        }

        /// <summary>
        /// The prefix counts bytes, not characters. For example, a one-byte prefix of 10 yields
        /// five characters read from offset + 1.
        /// </summary>
        internal static string Get(int offset)
        {
            int num = 0;
            if ((data[offset] & 128) == 0)
            {
                num = (int)(uint)data[offset];
                offset++;
            }
            else if ((data[offset] & 64) == 0)
            {
                num = (int)(uint)((data[offset] & 127) << 8);
                num |= (int)(uint)data[offset + 1];
                offset += 2;
            }
            else
            {
                num = (int)(uint)((data[offset] & 63) << 24);
                num |= (int)(uint)data[offset + 1] << 16;
                num |= (int)(uint)data[offset + 2] << 8;
                num |= (int)(uint)data[offset + 3];
                offset += 4;
            }
            // A zero length gives string.Empty without reading past the prefix.
            if (num < 1)
            {
                return string.Empty;
            }
            string text = System.Text.Encoding.Unicode.GetString(data, offset, num);
            // Interning makes repeated lookups of one offset, and equal strings from other
            // offsets, return a single instance.
            return string.Intern(text);
        }
    }
}
