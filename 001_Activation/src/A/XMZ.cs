namespace A
{
    /// <summary>
    /// HashedFileStore under the names the main window and the section picker call.
    /// </summary>
    internal static class XMZ
    {
        internal static T J<T>(string path)
        {
            return HashedFileStore.LoadFromFile<T>(path);
        }

        internal static void J<T>(T value, string path)
        {
            value.SaveToFile(path);
        }

        internal static byte[] J<T>(T value)
        {
            return value.ComputeHash();
        }
    }
}
