/// <summary>
/// Builds a read-only map from font family names, as given by VisualTreeUtils.GetFontFamilyName, to
/// WPF FontFamily objects, loaded from a list of folders when the catalog is constructed. For each
/// folder, it takes the families WPF finds there, then passes files matching a pattern through
/// ProtectedAssemblyLoader.ProtectAssembly, writes the results into one shared TempDirectory, and
/// adds the families found there. Afterwards, TryAddFont can add more entries, and Dispose clears
/// the map and disposes the temporary directory.
/// </summary>
public sealed class FontCatalog : System.Collections.Generic.IReadOnlyDictionary<string, System.Windows.Media.FontFamily>, System.Collections.Generic.IReadOnlyCollection<System.Collections.Generic.KeyValuePair<string, System.Windows.Media.FontFamily>>, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, System.Windows.Media.FontFamily>>, System.Collections.IEnumerable, System.IDisposable {
    private System.Collections.Generic.Dictionary<string, System.Windows.Media.FontFamily> fonts;
    private TempDirectory tempDirectory;
    public FontCatalog(System.Collections.Generic.IEnumerable<string> directoryPaths) {
        ArgumentGuard.NotNull<System.Collections.Generic.IEnumerable<string>>(directoryPaths, StringResolver.GetString(1913266950));
        this.LoadFonts(directoryPaths);
    }
    public System.Windows.Media.FontFamily this[string key] {
        get {
            return this.fonts[key];
        }
    }
    public int Count {
        get {
            return this.fonts.Count;
        }
    }
    public System.Collections.Generic.IReadOnlyList<string> GetSortedKeys() {
        // Returns a new list on each call, sorted with the default string comparer, which is
        // culture-sensitive. Lookups, by contrast, use the dictionary's ordinal, case-sensitive
        // keys.
        return System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.OrderBy<string, string>(fonts.Keys, key => key));
    }
    public System.Collections.Generic.IEnumerable<string> Keys {
        get {
            return ((System.Collections.Generic.IReadOnlyDictionary<string, System.Windows.Media.FontFamily>)this.fonts).Keys;
        }
    }
    public System.Collections.Generic.IEnumerable<System.Windows.Media.FontFamily> Values {
        get {
            return ((System.Collections.Generic.IReadOnlyDictionary<string, System.Windows.Media.FontFamily>)this.fonts).Values;
        }
    }
    /// <summary>
    /// Unlike LoadFonts, which overwrites an entry of the same name, this keeps the existing family
    /// and returns false.
    /// </summary>
    public bool TryAddFont(System.Windows.Media.FontFamily family) {
        string name = VisualTreeUtils.GetFontFamilyName(family);
        if (fonts.ContainsKey(name)) {
            return false;
        }
        fonts[name] = family;
        return true;
    }
    private void LoadFonts(System.Collections.Generic.IEnumerable<string> directoryPaths) {
        AppLogger.DebugMasked(StringResolver.GetString(1913266964), false);
        try {
            // An exception from enumerating a folder propagates out of the constructor, after the
            // fonts unpacked so far are deleted; the finally block only logs.
            this.fonts = new System.Collections.Generic.Dictionary<string, System.Windows.Media.FontFamily>();
            foreach (string path in directoryPaths) {
                // A trailing separator is added when missing. An empty path throws on the index
                // and goes through the same catch as any other error.
                string folder = path[path.Length - 1] == System.IO.Path.DirectorySeparatorChar
                    ? path
                    : path + System.IO.Path.DirectorySeparatorChar.ToString();
                // The families WPF finds in the folder itself come first, and unpacked ones are
                // added after them.
                System.Collections.Generic.List<System.Windows.Media.FontFamily> families = new System.Collections.Generic.List<System.Windows.Media.FontFamily>(System.Windows.Media.Fonts.GetFontFamilies(folder));
                // Only the top folder is searched. A file that fails is logged and skipped, and
                // the remaining files still load.
                foreach (string item in System.IO.Directory.EnumerateFiles(folder, StringResolver.GetString(1913266995), System.IO.SearchOption.TopDirectoryOnly)) {
                    try {
                        if (this.tempDirectory == null) {
                            // No temporary directory exists until the first matching file is
                            // found, and once created it serves every later folder.
                            this.tempDirectory = new TempDirectory();
                        }
                        System.IO.File.WriteAllBytes(this.tempDirectory.CreateTempFile(StringResolver.GetString(1913267007)), ProtectedAssemblyLoader.ProtectAssembly(item, (System.Reflection.Assembly)null));
                    } catch (System.Exception ex) {
                        AppLogger.DebugMasked(StringResolver.GetString(1913267140) + item, false);
                        AppLogger.ReportException(ex);
                    }
                }
                if (this.tempDirectory != null) {
                    // Because the temporary directory is shared by all folders, this also reads
                    // again the files unpacked for earlier folders; they overwrite their own
                    // entries below.
                    families.AddRange(System.Windows.Media.Fonts.GetFontFamilies(this.tempDirectory.GetRootPathWithSeparator()));
                }
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                foreach (System.Windows.Media.FontFamily item2 in families) {
                    stringBuilder.AppendLine(item2.Source);
                    // A later family with the same name replaces an earlier one, so unpacked fonts
                    // win over those in the same folder, and later folders win over earlier ones.
                    this.fonts[VisualTreeUtils.GetFontFamilyName(item2)] = item2;
                }
                AppLogger.DebugMasked(stringBuilder.ToString(), false);
            }
        } catch {
            this.Dispose(true);
            throw;
        } finally {
            AppLogger.DebugMasked(StringResolver.GetString(1913267166), false);
        }
    }
    public bool ContainsKey(string key) {
        return this.fonts.ContainsKey(key);
    }
    public void Dispose() {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    private void Dispose(bool disposing) {
        // A second call does nothing, since both fields are set to null. After disposal, every
        // member that reads fonts throws, as the map is null.
        if (disposing) {
            if (fonts != null) {
                fonts.Clear();
                fonts = null;
            }
            if (this.tempDirectory != null) {
                this.tempDirectory.Dispose();
                this.tempDirectory = null;
            }
        }
    }
    public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, System.Windows.Media.FontFamily>> GetEnumerator() {
        return ((System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, System.Windows.Media.FontFamily>>)this.fonts).GetEnumerator();
    }
    public bool TryGetValue(string key, out System.Windows.Media.FontFamily value) {
        return this.fonts.TryGetValue(key, out value);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return ((System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, System.Windows.Media.FontFamily>>)this.fonts).GetEnumerator();
    }
}
