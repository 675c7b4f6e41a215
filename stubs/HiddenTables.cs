// Stand-in for the program's hidden string and constant tables (see README.md). The tables are
// not part of these sources and are not decoded: each read returns the id or offset it was given,
// as invariant decimal text for a string and as the value itself for a number. The decoder that
// the program applies to a hidden string read from them decodes none.
using System.Globalization;

internal static class StringTable
{
    internal static string Get(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}

internal static class StringResolver
{
    internal static string GetString(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}

internal static class StringUtil
{
    /// <summary>
    /// Decodes a hidden string that is stored encoded; the stand-in decodes none and returns the
    /// text as given.
    /// </summary>
    internal static string Decode(string text)
    {
        return text;
    }
}

namespace CyteTro
{
    internal static class StringPool
    {
        internal static string Get(int offset)
        {
            return offset.ToString(CultureInfo.InvariantCulture);
        }
    }

    internal static class ConstantPool
    {
        internal static int ReadInt32(int offset)
        {
            return offset;
        }

        internal static double ReadDouble(int offset)
        {
            return offset;
        }
    }
}
