using System;

namespace App.Player
{
    /// <summary>
    /// OldPath is null for the first file opened.
    /// </summary>
    public sealed class MediaChangedEventArgs : EventArgs
    {
        public MediaChangedEventArgs(string newPath, string oldPath)
        {
            NewPath = newPath;
            OldPath = oldPath;
        }

        public string NewPath { get; }
        public string OldPath { get; }
    }
}
