using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Argument checks and the text forms the program logs, stores or sends.
/// </summary>
internal static class ArgumentGuard
{
    public static void NotNull<T>(T value, string name)
    {
        if (value == null)
        {
            throw new ArgumentNullException(name);
        }
    }

    public static void NotNullOrEmpty(string value, string message)
    {
        if (string.IsNullOrEmpty(value))
        {
            throw new ArgumentException(message);
        }
    }

    /// <summary>
    /// Escapes line breaks and other control characters, so one logged text stays one entry.
    /// </summary>
    public static string EscapeControlCharacters(string text)
    {
        if (text == null)
        {
            return null;
        }
        StringBuilder builder = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            switch (c)
            {
                case '\r': builder.Append("\\r"); break;
                case '\n': builder.Append("\\n"); break;
                case '\t': builder.Append("\\t"); break;
                default:
                    if (char.IsControl(c))
                    {
                        builder.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        builder.Append(c);
                    }
                    break;
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Masks a sensitive value: all but its last four characters become '*', a value of four or
    /// fewer characters entirely.
    /// </summary>
    public static string Obfuscate(string value)
    {
        if (value == null)
        {
            return null;
        }
        int shown = value.Length > 4 ? 4 : 0;
        return new string('*', value.Length - shown) + value.Substring(value.Length - shown);
    }

    public static string ToBase64String(byte[] data)
    {
        return Convert.ToBase64String(data);
    }

    /// <summary>
    /// With hash set, the Base64 text of the data's SHA-256 digest instead of the data.
    /// </summary>
    public static string ToBase64String(byte[] data, bool hash)
    {
        if (!hash)
        {
            return ToBase64String(data);
        }
        using (SHA256 sha256 = SHA256.Create())
        {
            return ToBase64String(sha256.ComputeHash(data));
        }
    }

    public static string Encode(string text)
    {
        return ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public static string BytesToString(byte[] data)
    {
        return Encoding.UTF8.GetString(data);
    }

    /// <summary>
    /// Upper-case hexadecimal, two digits a byte.
    /// </summary>
    public static string ToHexString(byte[] data)
    {
        return string.Concat(data.Select(b => b.ToString("X2")));
    }

    public static void DisposeIfNotNull(IDisposable value)
    {
        value?.Dispose();
    }

    /// <summary>
    /// The elements of a two-dimensional array, row by row.
    /// </summary>
    public static IEnumerable<T> Elements<T>(T[,] values)
    {
        return values.Cast<T>();
    }

    public static ReadOnlyDictionary<TKey, TValue> ToReadOnlyDictionary<TSource, TKey, TValue>(IEnumerable<TSource> source, Func<TSource, TKey> key, Func<TSource, TValue> value, IEqualityComparer<TKey> comparer)
    {
        return new ReadOnlyDictionary<TKey, TValue>(source.ToDictionary(key, value, comparer));
    }
}
