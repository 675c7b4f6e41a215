/*
 * Serves the current time from an NTP server as a NodaTime clock with one shared instance. The
 * server is asked only on the first call or once the resync interval has passed. Between fetches,
 * the local stopwatch's elapsed time is added to the last fetched instant. Each fetch is one
 * 48-byte UDP request and reply on port 123.
 */
using NodaTime;
using System;
using System.Net;
using System.Net.Sockets;

#nullable enable

sealed partial class NtpClock : IClock
{
    private NtpClock()
    {
        SetNtpServerHost(StringTable.Get(-2074923852));
        SetResyncInterval(Duration.FromMinutes(15));
    }
    public static readonly NtpClock Instance = new NtpClock();

    private string host;

    private Duration maxCacheAge;

    public string GetNtpServerHost()
    {
        return host;
    }

    public void SetNtpServerHost(string value)
    {
        host = value;
    }

    public Duration GetResyncInterval()
    {
        return maxCacheAge;
    }

    public void SetResyncInterval(Duration value)
    {
        maxCacheAge = value;
    }

    private Instant lastFetchedTime;

    private readonly System.Diagnostics.Stopwatch cacheStopwatch = new System.Diagnostics.Stopwatch();

    public Instant GetCurrentInstant()
    {
        var stopwatchReading = Duration.FromTimeSpan(cacheStopwatch.Elapsed);
        // Example: with the 15-minute interval, a call 5 minutes after a fetch returns the fetched
        // instant plus 5 minutes without any network traffic.
        if (cacheStopwatch.IsRunning && stopwatchReading < GetResyncInterval())
        {
            return lastFetchedTime + stopwatchReading;
        }

        lastFetchedTime = GetNetworkTime();
        cacheStopwatch.Restart();
        return lastFetchedTime;
    }

    private Instant GetNetworkTime()
    {
        var ntpData = new byte[48];
        // Sets the NTP header to version 4 and client mode.
        ntpData[0] = 0x23;
        var addresses = GetAddresses();
        // The socket is closed however the exchange ends.
        using (var socket = new Socket(addresses.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
        {
            socket.Connect(addresses);
            socket.ReceiveTimeout = 3000;
            socket.Send(ntpData);
            socket.Receive(ntpData);
        }
        // Bytes 40 to 47 of the reply hold the transmit timestamp: whole seconds since 1900, then
        // a fraction of a second in units of 2^-32.
        ulong intPart = BitConverter.ToUInt32(ntpData, 40);
        ulong fractPart = BitConverter.ToUInt32(ntpData, 44);
        intPart = SwapEndianness(intPart);
        fractPart = SwapEndianness(fractPart);
        // Example: a fraction of 0x80000000 adds 2147483648 * 1000 / 2^32 = 500 ms.
        var milliseconds = (long)intPart * 1000 + (long)(fractPart * 1000 / 0x100000000L);
        return Instant.FromUtc(1900, 1, 1, 0, 0) + Duration.FromMilliseconds(milliseconds);
    }

    private IPEndPoint GetAddresses()
    {
        string host = GetNtpServerHost();

        IPAddress address;
        if (IPAddress.TryParse(host, out address))
        {
            return new IPEndPoint(address, 123);
        }

        // A host name resolves to the first address DNS returns.
        return new IPEndPoint(Dns.GetHostEntry(host).AddressList[0], 123);
    }

    static uint SwapEndianness(ulong x)
    {
        return (uint)(((x & 0x000000ff) << 24) +
                       ((x & 0x0000ff00) << 8) +
                       ((x & 0x00ff0000) >> 8) +
                       ((x & 0xff000000) >> 24));
    }
}
