/*
 * Turns an embedded resource stream into the byte array used by ConstantPool and StringPool.
 * DecodeCore builds a flags value and complements it; bit 2 selects a DES pass into one static
 * MemoryStream, and bit 8 selects a DeflateStream decompression pass into a second one. If neither
 * pass runs, the rest of the source is copied out unchanged. Both output streams are shared across
 * calls, so DecodeLocked brackets DecodeCore with calls on syncRoot, and Decode falls back to an
 * unbracketed call when a HostProtectionException occurs.
 */
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Policy;

namespace CyteTro
{
    internal sealed class ResourceDecoder
    {
        /// <summary>
        /// The one object that every DecodeLocked call passes to the calls that surround
        /// DecodeCore.
        /// </summary>
        private static readonly object syncRoot;

        /// <summary>
        /// DecodeCore passes this value on only when decryptedStream is null; because it is not
        /// int.MaxValue, the fixed number is used rather than a value taken from source.
        /// </summary>
        private static readonly int decryptedCapacity;

        /// <summary>
        /// Like decryptedCapacity: because it is not int.MinValue, the fixed number is used rather
        /// than double the current stream's value.
        /// </summary>
        private static readonly int decompressedCapacity;

        private static readonly MemoryStream decryptedStream;

        private static readonly MemoryStream decompressedStream;

        private static readonly byte reserved;

        /// <summary>
        /// The second pair of assignments to the two stream fields replaces the first pair.
        /// </summary>
        static ResourceDecoder()
        {
            ResourceDecoder.decryptedStream = A.ULZ.J;
            ResourceDecoder.decompressedStream = A.ULZ.J;
            ResourceDecoder.decryptedCapacity = 248040;
            ResourceDecoder.decompressedCapacity = 17410048;
            ResourceDecoder.decryptedStream = A.EAZ.J(0);
            ResourceDecoder.decompressedStream = A.EAZ.J(0);
            ResourceDecoder.syncRoot = A.OAZ.J();
        }

        public ResourceDecoder()
        {
        }

        private static string TrimLastNamePart(Assembly assembly)
        {
            string text = A.SAZ.J(assembly);
            int num = A.WLU.F(text, ',');
            if (num >= 0)
            {
                text = A.GLU.F(text, 0, num);
            }
            return text;
        }

        /// <summary>
        /// The 16 characters after the key text are parsed with NumberStyles.HexNumber into a long,
        /// since a public key token is 8 bytes written as 16 hex digits. A key that is absent, or a
        /// value starting with n or N, returns the A.JLZ.J value instead. Any exception on the way
        /// yields null.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                string text = A.SAZ.J(assembly);
                int num = A.GAZ.J(text, "PublicKeyToken=");
                if (num < 0)
                {
                    num = A.GAZ.J(text, "publickeytoken=");
                }
                if (num < 0)
                {
                    return A.JLZ.J;
                }
                // 15 is the length of "PublicKeyToken=", so num moves to the first character of
                // the value.
                num += 15;
                if (A.HLU.J(text, num) == 'n' || A.HLU.J(text, num) == 'N')
                {
                    return A.JLZ.J;
                }
                string value = A.GLU.F(text, num, 16);
                long token = A.HAZ.J(value, System.Globalization.NumberStyles.HexNumber);
                byte[] array = A.RAZ.J(token);
                A.YAZ.J(array);
                return array;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// The call on syncRoot before the try and the one in finally bracket DecodeCore, and the
        /// finally call runs even when DecodeCore throws. The marker passed on is always 97.
        /// </summary>
        internal static byte[] DecodeLocked(Stream source)
        {
            object obj = ResourceDecoder.syncRoot;
            A.IAZ.J(obj);
            byte[] result;
            try
            {
                result = ResourceDecoder.DecodeCore(97L, source);
            }
            finally
            {
                A.WAZ.J(obj);
            }
            return result;
        }

        /// <summary>
        /// marker is ignored. Any exception other than HostProtectionException propagates, and
        /// because both callers are static constructors, it surfaces as a
        /// TypeInitializationException.
        /// </summary>
        internal static byte[] Decode(long marker, Stream source)
        {
            try
            {
                return ResourceDecoder.DecodeLocked(source);
            }
            catch (HostProtectionException)
            {
                return ResourceDecoder.DecodeCore(97L, source);
            }
        }

        internal static byte[] DecodeCore(long marker, Stream source)
        {
            System.IO.Stream stream = source;
            System.IO.MemoryStream memoryStream = A.ULZ.J;
            // The three results inside the loop are not kept; only the fourth result, after the
            // loop, becomes flags.
            for (int i = 1; i < 4; i++)
            {
                int headerByte = A.BVZ.J(source);
            }
            ushort flags = (ushort)A.BVZ.J(source);
            // The complement is cut back to 16 bits. For example, 0xFFF5 becomes 0x000A, which
            // sets both bit 2 and bit 8 so both passes run, while 0xFFFD becomes 0x0002, which
            // runs DES only.
            flags = (ushort)(~(int)flags);
            if ((flags & 2) != 0)
            {
                // DES works with an 8-byte key and an 8-byte block, which matches the sizes of key
                // and iv.
                System.Security.Cryptography.DESCryptoServiceProvider des = A.MVZ.J();
                byte[] key = new byte[8];
                int keyRead = A.NAZ.J(source, key, 0, 8);
                A.LVZ.J(des, key);
                byte[] iv = new byte[8];
                int ivRead = A.NAZ.J(source, iv, 0, 8);
                // The loop stops at the first non-zero byte; only if it finds none is iv replaced
                // by GetPublicKeyToken's result, which can be null if parsing threw.
                bool ivIsEmpty = true;
                byte[] ivBytes = iv;
                for (int j = 0; j < (int)A.XKZ.J(ivBytes); j++)
                {
                    byte b = ivBytes[j];
                    if (b != 0)
                    {
                        ivIsEmpty = false;
                        break;
                    }
                }
                if (ivIsEmpty)
                {
                    iv = ResourceDecoder.GetPublicKeyToken(A.QFU.J());
                }
                A.CVZ.J(des, iv);
                if (ResourceDecoder.decryptedStream == null)
                {
                    if (ResourceDecoder.decryptedCapacity == 2147483647)
                    {
                        A.AVZ.J(ResourceDecoder.decryptedStream, (int)A.DAZ.J(source));
                    }
                    else
                    {
                        A.AVZ.J(ResourceDecoder.decryptedStream, ResourceDecoder.decryptedCapacity);
                    }
                }
                A.ZVZ.J(ResourceDecoder.decryptedStream, 0L);
                System.Security.Cryptography.ICryptoTransform decryptor = A.KVZ.J(des);
                int inputBlockSize = A.XVZ.J(decryptor);
                int outputBlockSize = A.PVZ.J(decryptor);
                byte[] outputBuffer = new byte[A.PVZ.J(decryptor)];
                byte[] inputBuffer = new byte[A.XVZ.J(decryptor)];
                int position = (int)A.QAZ.J(source);
                // The loop stops while at least one full block is left, so the last block always
                // goes to the final-block call below. For example, with 8-byte blocks, position 16
                // and an A.DAZ.J(source) value of 32, the loop handles 16 to 23, and bytes 24 to
                // 31 are left for the final step.
                for (; position + inputBlockSize < A.DAZ.J(source); position += inputBlockSize)
                {
                    int blockRead = A.NAZ.J(source, inputBuffer, 0, inputBlockSize);
                    int written = A.TVZ.J(decryptor, inputBuffer, 0, inputBlockSize, outputBuffer, 0);
                    A.FVZ.J(ResourceDecoder.decryptedStream, outputBuffer, 0, written);
                }
                int remainderRead = A.NAZ.J(source, inputBuffer, 0, (int)(A.DAZ.J(source) - position));
                byte[] finalBlock = A.VVZ.J(decryptor, inputBuffer, 0, (int)(A.DAZ.J(source) - position));
                A.FVZ.J(ResourceDecoder.decryptedStream, finalBlock, 0, (int)A.XKZ.J(finalBlock));
                // When bit 8 is also set, decompression reads the decrypted bytes; otherwise
                // memoryStream makes the decrypted stream the result.
                stream = ResourceDecoder.decryptedStream;
                A.ZVZ.J(stream, 0L);
                memoryStream = ResourceDecoder.decryptedStream;
            }
            if ((flags & 8) != 0)
            {
                if (ResourceDecoder.decompressedStream == null)
                {
                    if (ResourceDecoder.decompressedCapacity == -2147483648)
                    {
                        A.AVZ.J(ResourceDecoder.decompressedStream, (int)A.DAZ.J(stream) * 2);
                    }
                    else
                    {
                        A.AVZ.J(ResourceDecoder.decompressedStream, ResourceDecoder.decompressedCapacity);
                    }
                }
                A.ZVZ.J(ResourceDecoder.decompressedStream, 0L);
                System.IO.Compression.DeflateStream deflateStream = A.UVZ.J(stream, System.IO.Compression.CompressionMode.Decompress);
                // Copies in chunks of 1000 and stops after the first chunk that returns fewer than
                // 1000.
                int bufferSize = 1000;
                byte[] buffer = new byte[bufferSize];
                int read;
                do
                {
                    read = A.NAZ.J(deflateStream, buffer, 0, bufferSize);
                    if (read > 0)
                    {
                        A.FVZ.J(ResourceDecoder.decompressedStream, buffer, 0, read);
                    }
                }
                while (read >= bufferSize);
                // When both bits are set, the decompressed stream replaces the decrypted one as
                // the result.
                memoryStream = ResourceDecoder.decompressedStream;
            }
            if (memoryStream != null)
            {
                return A.JVZ.J(memoryStream);
            }
            // checked makes a negative or overflowing size throw OverflowException instead of
            // allocating.
            byte[] plain = new byte[checked(A.DAZ.J(source) - A.QAZ.J(source))];
            A.NAZ.J(source, plain, 0, (int)A.XKZ.J(plain));
            return plain;
        }
    }
}
