// Stand-in for the MediaInfoDotNet media-analysis library (and the native MediaInfo library behind
// it), which no registry serves (see README.md). It reads no streams: a file counts one video
// stream when its extension names a common video container, none otherwise.
using System;
using System.Collections.Generic;
using System.IO;

namespace MediaInfoDotNet
{
    public class MediaFile
    {
        private static readonly string[] VideoExtensions = { ".avi", ".m4v", ".mkv", ".mov", ".mp4", ".mpeg", ".mpg", ".wmv" };

        public MediaFile(string path)
        {
            Video = Array.IndexOf(VideoExtensions, Path.GetExtension(path).ToLowerInvariant()) >= 0 ? new[] { path } : new string[0];
        }

        public IList<string> Video { get; }
    }
}
