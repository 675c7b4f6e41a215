/// <summary>
/// Creates a GUID-named folder under parentPath and removes it, with the files it created, on
/// Dispose.
/// </summary>
internal sealed partial class TempDirectory : System.IDisposable {
    public string GetRootPath() {
        return m_Path;
    }

    public string GetRootPathWithSeparator() {
        return GetRootPath() + System.IO.Path.DirectorySeparatorChar;
    }
}
