using System;
using System.IO;
using System.Reflection;

internal static class EpochClock
{
    /// <summary>
    /// When this build of the program was written: its assembly file's time.
    /// </summary>
    internal static DateTime Epoch => File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location);
}
