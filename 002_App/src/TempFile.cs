/// <summary>
/// Reserves a uniquely named empty file and deletes it again on Dispose.
/// </summary>
internal sealed class TempFile : System.IDisposable {
    private string filePath;

    /// <summary>
    /// With deleteFile set, only the unique name is kept and no file is left on disk.
    /// </summary>
    public TempFile(string extension, bool deleteFile) {
        Create(extension, null);
        if (deleteFile) {
            System.IO.File.Delete(GetFilePath());
        }
    }

    public TempFile(string extension = null, string directory = null) {
        Create(extension, directory);
    }

    public string GetFilePath() {
        return filePath;
    }

    private void SetFilePath(string path) {
        filePath = path;
    }

    /// <summary>
    /// A blank directory means the system temp folder, but a named directory must already exist. An
    /// extension missing its leading '.' gets a prefix added.
    /// </summary>
    private void Create(string extension, string directory) {
        if (string.IsNullOrWhiteSpace(directory)) {
            directory = System.IO.Path.GetTempPath();
        } else if (!System.IO.Directory.Exists(directory)) {
            throw new System.IO.DirectoryNotFoundException(StringResolver.GetString(1913267019) + directory + StringResolver.GetString(1913267033));
        }
        if (string.IsNullOrWhiteSpace(extension)) {
            extension = StringResolver.GetString(1913267057);
        } else if (extension[0] != '.') {
            extension = StringResolver.GetString(1913261434) + extension;
        }
        // Retries with new GUIDs until CreateNew succeeds. An IOException, such as another process
        // taking the name first, loops again; other exceptions propagate.
        while (true) {
            string text = System.IO.Path.Combine(directory, System.Guid.NewGuid().ToString(StringResolver.GetString(1913267892)) + extension);
            if (!System.IO.File.Exists(text)) {
                try {
                    new System.IO.FileStream(text, System.IO.FileMode.CreateNew).Dispose();
                    SetFilePath(text);
                } catch (System.IO.IOException) {
                    continue;
                }
                break;
            }
        }
    }

    public void Dispose() {
        DisposeCore(true);
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Every failure is swallowed. When disposing is false, the path is kept after the delete
    /// attempt.
    /// </summary>
    protected void DisposeCore(bool disposing) {
        try {
            if (!string.IsNullOrWhiteSpace(GetFilePath()) && System.IO.File.Exists(GetFilePath())) {
                System.IO.File.Delete(GetFilePath());
            }
            if (disposing) {
                SetFilePath(null);
            }
        } catch {
        }
    }
}
