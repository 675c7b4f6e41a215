/*
 * Loads a byte array from an embedded manifest resource once, in the static constructor, by
 * passing the resource stream through ResourceDecoder.Decode. It then serves typed values from
 * that array by byte offset. The Read methods use BitConverter, so they follow the machine's byte
 * order and throw if fewer bytes than the type's size remain after the offset. CopyBlock reads a
 * variable-length length prefix at the offset and copies that many bytes. The other classes here
 * take their numeric settings from this array by fixed offset.
 */
using System;
using System.IO;
using System.Reflection;
namespace CyteTro
{
    internal sealed class ConstantPool
    {
        /// <summary>
        /// Every read method uses this array, and only the static constructor assigns it, so any
        /// read runs after decoding has finished.
        /// </summary>
        internal static readonly byte[] data;
        internal readonly int reserved;

        static ConstantPool()
        {
            if (ConstantPool.data == null)
            {
                // The resource name is kept as Base64 of UTF-8 bytes and turned back into a string
                // before the lookup.
                string text = "SGFhdGhpQ2FybmF0aWMl";
                byte[] array = Convert.FromBase64String(text);
                text = System.Text.Encoding.UTF8.GetString(array, 0, array.Length);
                System.IO.Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
                ConstantPool.data = ResourceDecoder.Decode(97L, manifestResourceStream);
            }
        }

        public ConstantPool()
        {
        }

        /// <summary>
        /// Reads four bytes; for example, offset 1404 covers bytes 1404 to 1407.
        /// </summary>
        internal static int ReadInt32(int offset)
        {
            return BitConverter.ToInt32(data, offset);
        }

        internal static long ReadInt64(int offset)
        {
            return BitConverter.ToInt64(data, offset);
        }

        internal static float ReadSingle(int offset)
        {
            return BitConverter.ToSingle(data, offset);
        }

        internal static double ReadDouble(int offset)
        {
            return BitConverter.ToDouble(data, offset);
        }

        /// <summary>
        /// The prefix length depends on the top bits: with the top bit clear it is one byte (0 to
        /// 127); with 10 it is two bytes holding a 14-bit big-endian value; with 11 it is four
        /// bytes holding a 30-bit value. For example, 0x81 0x02 gives (0x01 &lt;&lt; 8) | 0x02 =
        /// 258 bytes, copied from offset + 2.
        /// </summary>
        internal static void CopyBlock(Array destination, int offset)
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
            // A zero length returns without touching destination.
            if (num < 1)
            {
                return;
            }
            // Buffer.BlockCopy counts bytes, so destination must be a primitive array holding at
            // least num bytes.
            Buffer.BlockCopy(data, offset, destination, 0, num);
        }
    }
}
