namespace A
{
    using System.IO;
    using RenneTo.MusicEditor.Core;

    /// <summary>
    /// The main window's JSON: recent sections, window position, clipboard cells and shortcut
    /// expansion sets.
    /// </summary>
    internal static class QK
    {
        internal static string J<T>(T value, bool indented)
        {
            return JsonHelper.Serialize(value, indented);
        }

        internal static string F<T>(T value, bool indented)
        {
            return JsonHelper.Serialize(value, indented);
        }

        internal static T J<T>(string json)
        {
            return JsonHelper.Deserialize<T>(json);
        }

        internal static T U<T>(string json, bool indented)
        {
            return JsonHelper.Deserialize<T>(json);
        }

        /// <summary>
        /// An expansion set is a folder of JSON files, each holding expansions. A shortcut that an
        /// earlier file (in name order) already has keeps that file's expansions.
        /// </summary>
        internal static T F<T>(string folder)
        {
            ShortcutTextExpansions expansions = new ShortcutTextExpansions();
            string[] files = Directory.GetFiles(folder);
            System.Array.Sort(files, System.StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                expansions.Add(JsonHelper.Deserialize<ShortcutTextExpansions>(File.ReadAllText(file)).Pairs);
            }
            return (T)(object)expansions;
        }
    }
}
