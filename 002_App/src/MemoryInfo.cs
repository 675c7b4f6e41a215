internal static class MemoryInfo
{
    /// <summary>
    /// Bytes of physical memory the process uses (its working set).
    /// </summary>
    public static long GetUsedMemory()
    {
        return System.Environment.WorkingSet;
    }
}
