/// <summary>
/// Creates a GUID-named folder under parentPath and removes it, with the files it created, on
/// Dispose.
/// </summary>
internal sealed partial class TempDirectory : System.IDisposable {
    /// <summary>Under the user's temp folder (FontCatalog's unpacked fonts).</summary>
    public TempDirectory() : this(System.IO.Path.GetTempPath()) {
    }

    public string GetRootPath() {
        return m_Path;
    }

    public string GetRootPathWithSeparator() {
        return GetRootPath() + System.IO.Path.DirectorySeparatorChar;
    }
}
