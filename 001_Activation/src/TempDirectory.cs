/*
 * Creates a uniquely named scratch directory, hands out TempFile paths inside it, and removes both
 * when disposed. Dispose first disposes the tracked TempFile objects, then deletes any files left,
 * then the directory, ignoring failures at each step.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed partial class TempDirectory : IDisposable
{
    #region Variables

    private string m_Path;

    private List<TempFile> m_stream_files = new List<TempFile>();

    #endregion Variables

    public TempDirectory(string parentDirectory)
    {
        Guid guid = Guid.NewGuid();

        // The name is a new GUID plus ".temp", so each instance gets its own directory under
        // parentDirectory.
        string fileName = Path.Combine(parentDirectory, guid.ToString() + ".temp");
        SetPath(fileName);
        Directory.CreateDirectory(GetPath());
    }

    public string GetPath()
    {
        return m_Path;
    }

    private void SetPath(string path)
    {
        m_Path = path;
    }

    public string GetPathWithSeparator()
    {
        string strDelim = GetPath() + Path.DirectorySeparatorChar;
        return strDelim;
    }

    public string CreateTempFile(string path)
    {
        TempFile tmp = new TempFile(path, GetPath());
        m_stream_files.Add(tmp);
        return tmp.GetPath();
    }

    #region IDisposable Support

    public void Dispose()
    {
        if (m_stream_files != null)
        {
            foreach (TempFile s in m_stream_files)
            {
                s?.Dispose();
            }

            // Setting the list and later the path to null makes a second Dispose call do nothing.
            m_stream_files = null;
        }

        if (!string.IsNullOrEmpty(GetPath()))
        {
            foreach (string filename in Directory.EnumerateFiles(GetPath()))
            {
                try
                {
                    File.Delete(filename);
                }
                catch
                {
                }
            }

            try
            {
                // Without recursion, Directory.Delete only removes an empty directory, so any
                // subdirectory inside keeps it in place.
                Directory.Delete(GetPath());
            }
            catch
            {
            }

            SetPath(null);
        }
    }

    #endregion IDisposable Support
}
