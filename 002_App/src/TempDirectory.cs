/// <summary>
/// Creates a GUID-named folder under parentPath and removes it, with the files it created, on
/// Dispose.
/// </summary>
internal sealed class TempDirectory : System.IDisposable {
    private string rootPath;

    private System.Collections.Generic.List<TempFile> files = new System.Collections.Generic.List<TempFile>();

    public TempDirectory(string parentPath) {
        string path = System.IO.Path.Combine(parentPath, System.Guid.NewGuid().ToString(StringResolver.GetString(1913267070)));
        SetRootPath(path);
        System.IO.Directory.CreateDirectory(GetRootPath());
    }

    public string GetRootPath() {
        return rootPath;
    }

    private void SetRootPath(string path) {
        rootPath = path;
    }

    public string GetRootPathWithSeparator() {
        return GetRootPath() + System.IO.Path.DirectorySeparatorChar;
    }

    public string CreateTempFile(string extension) {
        TempFile item = new TempFile(extension, GetRootPath());
        files.Add(item);
        return item.GetFilePath();
    }

    /// <summary>
    /// Tracked files are removed first, then any other files left at the top level. Subfolders are
    /// not touched, so the final non-recursive Directory.Delete can fail silently. A second call
    /// returns early because rootPath is null.
    /// </summary>
    public void Dispose() {
        if (files != null) {
            foreach (TempFile item in files) {
                item?.Dispose();
            }
            files = null;
        }
        if (string.IsNullOrEmpty(GetRootPath())) {
            return;
        }
        foreach (string path in System.IO.Directory.EnumerateFiles(GetRootPath())) {
            try {
                System.IO.File.Delete(path);
            } catch {
            }
        }
        try {
            System.IO.Directory.Delete(GetRootPath());
        } catch {
        }
        SetRootPath(null);
    }
}
