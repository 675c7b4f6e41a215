/*
 * Holds string and value conversion helpers: lenient boolean parsing, quoting, duration
 * formatting, batched replacements and a reversible text encoding. EncodeText pads the UTF-8 bytes
 * with random bytes and XORs them, and DecodeText reverses exactly that layout. Encoding the same
 * text twice gives different output because the pad is random.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class ConversionExtensions {
    public static bool ToBool(this string value) {
        return ParseBool(value);
    }

    public static bool ParseBool(string value) {
        ArgumentGuard.NotNull(value, nameof(value));
        // bool.TryParse accepts "true" and "false" in any letter case; only then are the exact
        // strings "0" and "1" tried, and anything else reaches the throw below with the rejected
        // value passed to AddData.
        if (bool.TryParse(value, out bool result)) { return result; }
        if (value.Equals("0", StringComparison.Ordinal)) { return false; }
        if (value.Equals("1", StringComparison.Ordinal)) { return true; }
        var ex = new TrackedException("Invalid bool-format", "Value was: ");
        ex.AddData(nameof(value), value, false);
        throw ex;
    }

    public static string BoolToText(this bool value) { return (value) ? "true" : "false"; }

    public static string DecodeText(string text) {
        return DecodeTextCore(text);
    }

    private static string DecodeTextCore(string text) {
        // The decoded bytes are the pad in the first half followed by the XORed text in the
        // second, so byte i of the result is data[n + i] XOR data[i]; with pad 0x0F and stored
        // 0x6E this gives 0x61. For an odd byte count the trailing byte is ignored.
        var data = Convert.FromBase64String(text);
        byte[] result = new byte[data.Length / 2];
        var i = 0;
        var j = result.Length;
        while (i < result.Length) {
            result[i] = (byte)(data[j] ^ data[i]);
            i++; j++;
        }
        return System.Text.Encoding.UTF8.GetString(result);
    }

    public static string EncodeText(string text) {
        return EncodeTextCore(text);
    }

    private static string EncodeTextCore(string text) {
        var bytes = System.Text.Encoding.UTF8.GetBytes(text);
        var random = new Random();
        // The pad is as long as the UTF-8 bytes, so the output holds twice that many bytes before
        // Base64 and DecodeText can find the split at the midpoint.
        byte[] pad = new byte[bytes.Length];
        random.NextBytes(pad);
        var result = new byte[pad.Length * 2];
        Array.Copy(pad, result, pad.Length);
        var i = 0; var j = pad.Length;
        while (i < pad.Length) {
            result[j] = (byte)(bytes[i] ^ pad[i]);
            i++; j++;
        }
        return Convert.ToBase64String(result);
    }

    public static string Quote(string value) {
        ArgumentGuard.NotNull(value, nameof(value));
        return "\"" + value + "\"";
    }
    public static string QuoteValue(object value) {
        ArgumentGuard.NotNull(value, nameof(value));
        return Quote(value.ToString());
    }
    public static string EscapeQuotes(string value) {
        ArgumentGuard.NotNull(value, nameof(value));
        return value.Replace("\"", "\\\"");
    }

    public static string DecodeUtf8(this byte[] data) {
        return System.Text.Encoding.UTF8.GetString(data);
    }

    /// <summary>
    /// Hours appear only when the hours component is non-zero. Days are never part of the output.
    /// The fraction, when asked for, is tenths of a second: 01:05.3.
    /// </summary>
    public static string FormatDuration(this TimeSpan span, bool includeFraction) {
        var suffix = includeFraction ? @"\.f" : string.Empty;
        // Only the hours component is checked, so a span of one day and five minutes skips this
        // branch and prints just 05:00.
        if (span.Hours > 0) { return span.ToString(@"hh\:mm\:ss" + suffix); }
        if (span.Minutes > 0) { return span.ToString(@"mm\:ss" + suffix); }
        return span.ToString(@"ss" + suffix);
    }

    public static string ReplaceAll(this string text, IList<(string, string)> replacements) {
        ArgumentGuard.NotNull(text, nameof(text));
        ArgumentGuard.NotNull(replacements, nameof(replacements));
        // Replacements run in order on the growing result, so later pairs also see text produced
        // by earlier ones: "ab" with ("a","b") then ("b","c") becomes "cc". A StringBuilder is
        // used for long lists, and both paths give the same result.
        if (replacements.Count > 10) {
            var builder = new StringBuilder(text, text.Length * 2);
            foreach (var pair in replacements) { builder.Replace(pair.Item1, pair.Item2); }
            return builder.ToString();
        }

        foreach (var pair in replacements) { text = text.Replace(pair.Item1, pair.Item2); }
        return text;
    }
}
