/*
 * Reserves a uniquely named file, by default in the system temp directory, by creating it empty
 * under a GUID name plus an extension, and deletes it again on Dispose. With the delete flag set,
 * the constructor removes the file at once, leaving only an unused unique path for the caller.
 */
using System;

internal sealed partial class TempFile : System.IDisposable {
    private string tempPath;

    public TempFile(string extension, bool delete) {
        Construct(extension, null);
        if (delete) {
            System.IO.File.Delete(GetPath());
        }
    }

    public TempFile(string filename = null, string dirname = null) {
        Construct(filename, dirname);
    }

    public string GetPath() { return tempPath; }

    private void SetPath(string path) { tempPath = path; }

    private void Construct(string filename, string dirname) {
        if (string.IsNullOrWhiteSpace(dirname)) { dirname = System.IO.Path.GetTempPath(); }
        else if (!System.IO.Directory.Exists(dirname)) { throw new System.IO.DirectoryNotFoundException($"Directory {dirname} does not exist."); }
        // Without an extension a fixed default suffix is used; a given extension always gets a
        // leading dot.
        if (string.IsNullOrWhiteSpace(filename)) { filename = ".存在"; }
        else if (filename[0] != '.') { filename = "." + filename; }

        while (true) {
            var tempFileName = System.IO.Path.Combine(dirname, Guid.NewGuid().ToString("D") + filename);
            if (!System.IO.File.Exists(tempFileName)) {
                // FileMode.CreateNew fails if another process creates the same name between the
                // Exists check and this call; the IOException sends the loop back for a new GUID.
                try { new System.IO.FileStream(tempFileName, System.IO.FileMode.CreateNew).Dispose(); SetPath(tempFileName); } catch (System.IO.IOException) { continue; }
                break;
            }
        }
    }

    public void Dispose() { Cleanup(true); System.GC.SuppressFinalize(this); }

    protected void Cleanup(bool disposing) {
        try {
            if (!string.IsNullOrWhiteSpace(GetPath()) && System.IO.File.Exists(GetPath())) {
                var path = GetPath();
                System.IO.File.Delete(path);
            }

            // Every exception is swallowed, so Dispose never throws even when the file is locked
            // or already gone.
            if (disposing) { SetPath(null); }
        } catch { }
    }
}
