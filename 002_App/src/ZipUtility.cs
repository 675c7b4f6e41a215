using System.IO;
using Ionic.Zip;

internal static class ZipUtility
{
    /// <summary>
    /// Writes the files of the folder, and of its subfolders when includeSubfolders is set, into
    /// a new zip file under archiveFolder, encrypted with the password.
    /// </summary>
    public static void CompressDirectory(string folder, string zipPath, string archiveFolder, bool includeSubfolders, string password)
    {
        using (ZipFile zip = new ZipFile())
        {
            zip.Password = password;
            if (includeSubfolders)
            {
                zip.AddDirectory(folder, archiveFolder);
            }
            else
            {
                zip.AddFiles(Directory.GetFiles(folder), archiveFolder);
            }
            zip.Save(zipPath);
        }
    }
}
