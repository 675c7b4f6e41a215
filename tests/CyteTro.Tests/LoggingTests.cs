using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using log4net.Config;
using Xunit;

// The tests share one log file; one that writes to it while another zips it breaks the zip's
// password check, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LoggingTests
{
    private static readonly string LogFolder;

    static LoggingTests()
    {
        // The program's own log configuration, with its log folder in a temporary place.
        string localAppData = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Environment.SetEnvironmentVariable("LOCALAPPDATA", localAppData);
        XmlConfigurator.Configure(new FileInfo(typeof(AppLogger).Assembly.Location + ".config"));
        AppLogger.Initialize("CyteTro");
        LogFolder = Path.Combine(localAppData, "CyteTro", "Logs");
    }

    private static string LogText()
    {
        using (FileStream stream = new FileStream(Path.Combine(LogFolder, "CyteTro.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        using (StreamReader reader = new StreamReader(stream))
        {
            return reader.ReadToEnd();
        }
    }

    [Fact]
    public void MaskedDebugTextGoesToTheLogFileOnOneLine()
    {
        string id = Guid.NewGuid().ToString("N");

        AppLogger.DebugMasked(id + "\r\nforged entry", true);
        AppLogger.DebugLabeled("label " + id, "value", false);
        AppLogger.Write(AppLogger.LogLevel.Error, "error " + id);

        string log = LogText();
        Assert.Contains(id + "\\r\\nforged entry", log);
        Assert.Contains("label " + id + "\r\nvalue", log);
        Assert.Contains("ERROR", log.Split('\n').Single(line => line.Contains("error " + id)));
    }

    [Fact]
    public void TheLogFolderIsZippedWithAPassword()
    {
        string id = Guid.NewGuid().ToString("N");
        AppLogger.DebugMasked(id, false);
        string zipPath = Path.Combine(Path.GetTempPath(), id + ".zip");

        AppLogger.ZipLogFolder(zipPath);

        using (ZipFile zip = ZipFile.Read(zipPath))
        using (MemoryStream content = new MemoryStream())
        {
            ZipEntry entry = zip["CyteTro/CyteTro.log"];
            Assert.True(entry.UsesEncryption);
            entry.ExtractWithPassword(content, "Password");
            Assert.Contains(id, System.Text.Encoding.UTF8.GetString(content.ToArray()));
        }
        File.Delete(zipPath);
    }
}
