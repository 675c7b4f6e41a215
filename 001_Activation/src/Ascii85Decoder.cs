/*
 * Decodes Ascii85 text into bytes. Each group of five digits from '!' to 'u' is weighed by powers
 * of 85 into one 32-bit value and written as four big-endian bytes, and 'z' stands for four zero
 * bytes. A short trailing group is padded with the top digit 'u' and yields one byte fewer than
 * its digit count.
 */
using System;
using System.IO;
using System.Linq;


#nullable enable

static class Ascii85Decoder
{
    private static readonly uint[] pow85 = new[] { (uint)(85L * 85 * 85 * 85), (uint)(85 * 85 * 85), (uint)(85 * 85), 85u, 1u };

    public static byte[] DecodeAscii85(string text)
    {
        if (text == null)
            throw new Exception();
        int padBytes = 0;
        uint tuple = 0;
        using (var stream = new MemoryStream(text.Length * 4 / 5))
        {
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // 'z' counts only between groups; inside a group it fails the range check below
                // and throws.
                if (c == 'z' && padBytes == 0)
                    AppendTuple(stream, tuple, 0);
                else
                {
                    // Spaces, line breaks and '~' delimiters fall outside this range, so the input
                    // must be bare digits.
                    if (c < '!' || c > 'u')
                        throw new Exception();
                    // checked turns a group worth more than 2^32-1 into an OverflowException.
                    tuple = checked(tuple + (pow85[padBytes] * (uint)(c - (int)'!')));
                    padBytes++;
                    if (padBytes == 5)
                    {
                        AppendTuple(stream, tuple, 0);
                        padBytes = 0;
                        tuple = 0;
                    }
                }
            }

            if (padBytes == 1)
                throw new Exception();
            if (padBytes > 1)
            {
                // Example: three leftover digits get two 'u' digits added, and AppendTuple with
                // pad 2 writes two bytes.
                for (int j = padBytes; j < 5; j++)
                    tuple = checked(tuple + 84U * pow85[j]);
                AppendTuple(stream, tuple, 5 - padBytes);
            }
            return stream.ToArray();
        }
    }

    private static void AppendTuple(Stream stream, uint tuple, int pad)
    {
        stream.WriteByte((byte)((tuple >> 24) & 0xFF));
        if (pad == 3)
            return;
        stream.WriteByte((byte)((tuple >> 16) & 0xFF));
        if (pad == 2)
            return;
        stream.WriteByte((byte)((tuple >> 8) & 0xFF));
        if (pad == 1)
            return;
        stream.WriteByte((byte)((tuple >> 0) & 0xFF));
    }
}
