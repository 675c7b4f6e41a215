using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using log4net;
using LogicNP.CryptoLicensing;
using NodaTime;
using Xunit;

public class LicenceTests
{
    private const LicenseStatus ActivationRequired = (LicenseStatus)16;

    static LicenceTests()
    {
        // As the program's start configures the licence manager.
        LicenseManager.Initialize("settings", Encoding.ASCII.GetBytes("PUBLIC_KEY_BLOB_PLACEHOLDER"), AppData.Editions);
    }

    [Fact]
    public void ATypedKeyIsRefusedAndNothingIsSaved()
    {
        string keyFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic");
        using (LicenseManager manager = new LicenseManager(ActivationMode.File, keyFile, null))
        {
            manager.SetLicenseCode("AAAA-BBBB-CCCC");

            Assert.NotEqual(LicenseStatus.Valid, manager.GetStatus());
            Assert.False(manager.UpdateLicense("AAAA-BBBB-CCCC"));
            Assert.Equal(MusicEditorEditions.Unlicensed, (MusicEditorEditions)manager.GetActiveFeature().GetId());
        }
        Assert.False(File.Exists(keyFile));
    }

    [Fact]
    public void AStoredKeyLoadsButIsNeverValid()
    {
        string keyFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic");
        using (LicenseManager writer = new LicenseManager(ActivationMode.File, keyFile, null))
        {
            writer.SetLicenseCode("AAAA-BBBB-CCCC");
            Assert.True(writer.SaveLicense());
        }
        using (LicenseManager reader = new LicenseManager(ActivationMode.File, keyFile, null))
        {
            Assert.True(reader.LoadLicense());
            Assert.Equal("AAAA-BBBB-CCCC", reader.GetLicenseCode());
            Assert.NotEqual(LicenseStatus.Valid, reader.GetStatus());
            Assert.Empty(reader.GetLicenseData());
        }
        File.Delete(keyFile);
    }

    [Fact]
    public void ActivationWithAnUnreachableServiceShowsAMessageAndKeepsTheStatus()
    {
        string keyFile = Path.GetTempFileName();
        string message = null;
        using (LicenseManager manager = new LicenseManager(ActivationMode.File, keyFile, null))
        {
            LicenseStatus status = manager.ApplyLicenseUpdate(ActivationRequired, keyFile, m => message = m, LogManager.GetLogger("test"), "KEY");

            Assert.Equal(ActivationRequired, status);
        }
        Assert.NotNull(message);
        Assert.True(File.Exists(keyFile));
        File.Delete(keyFile);
    }

    [Theory]
    [InlineData(16, true)]
    [InlineData(2, false)]
    public void ActivationWithAReachableServiceSetsAsideAKeyThatStillNeedsActivation(int status, bool setAside)
    {
        string keyFile = Path.GetTempFileName();
        string message = null;
        TcpListener service = new TcpListener(IPAddress.Loopback, 0);
        service.Start();
        Task answer = AnswerOnceAsync(service);
        using (LicenseManager manager = new LicenseManager(ActivationMode.File, keyFile, null))
        {
            manager.GetCryptoLicense().LicenseServiceURL = "http://127.0.0.1:" + ((IPEndPoint)service.LocalEndpoint).Port + "/";

            LicenseStatus result = manager.ApplyLicenseUpdate((LicenseStatus)status, keyFile, m => message = m, LogManager.GetLogger("test"), "KEY");

            Assert.Equal((LicenseStatus)status, result);
        }
        answer.Wait(5000);
        service.Stop();
        string setAsideFile = keyFile + DateTime.UtcNow.ToString("yyMMdd");
        Assert.Equal(setAside, File.Exists(setAsideFile));
        Assert.Equal(!setAside, File.Exists(keyFile));
        Assert.Equal(setAside, message != null);
        File.Delete(keyFile);
        File.Delete(setAsideFile);
    }

    [Fact]
    public void TheClockCheckPassesALicenceThatNeverExpires()
    {
        using (LicenseManager manager = new LicenseManager(ActivationMode.Default, null, null))
        {
            Assert.True(manager.CheckClockSkew(LogManager.GetLogger("test")));
        }
    }

    [Fact]
    public void TheNetworkClockReadsTheTimeOfTheNtpServerItIsSetTo()
    {
        using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 123)))
        {
            Task reply = Task.Run(() =>
            {
                IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                byte[] request = server.Receive(ref client);
                byte[] response = new byte[48];
                response[0] = 0x24;
                // 2020-01-01T00:00:00Z is 3786825600 s after 1900, plus half a second.
                byte[] seconds = BitConverter.GetBytes(3786825600u);
                byte[] fraction = BitConverter.GetBytes(0x80000000u);
                Array.Reverse(seconds);
                Array.Reverse(fraction);
                seconds.CopyTo(response, 40);
                fraction.CopyTo(response, 44);
                server.Send(response, response.Length, client);
            });
            NtpClock.Instance.SetServerName("127.0.0.1");
            NtpClock.Instance.SetRefreshInterval(Duration.Zero);

            Instant now = NtpClock.Instance.GetCurrentInstant();

            reply.Wait(5000);
            Assert.Equal(Instant.FromUtc(2020, 1, 1, 0, 0, 0) + Duration.FromMilliseconds(500), now);
        }
    }

    private static async Task AnswerOnceAsync(TcpListener listener)
    {
        using (TcpClient client = await listener.AcceptTcpClientAsync())
        using (NetworkStream stream = client.GetStream())
        {
            byte[] buffer = new byte[4096];
            await stream.ReadAsync(buffer, 0, buffer.Length);
            byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            await stream.WriteAsync(response, 0, response.Length);
        }
    }
}
