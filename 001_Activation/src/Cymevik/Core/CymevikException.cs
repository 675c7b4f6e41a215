using System;

namespace Cymevik.Core
{
    /// <summary>
    /// The main window's and the About window's tracked error.
    /// </summary>
    [Serializable]
    public class CymevikException : TrackedException
    {
        public CymevikException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public CymevikException(string message, string details) : base(message, details)
        {
        }
    }
}
