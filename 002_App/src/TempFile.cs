internal sealed partial class TempFile : System.IDisposable {
    /// <summary>
    /// Returns the stored tempPath unchanged, without checking that the file exists.
    /// </summary>
    public string GetFilePath() {
        return tempPath;
    }
}
