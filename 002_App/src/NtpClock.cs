using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using NodaTime;

internal sealed class NtpClock : IClock
{
	public static readonly NtpClock Instance = new NtpClock();

	private Instant cachedInstant;

	private string serverName;

	private Duration refreshInterval;

	private readonly Stopwatch stopwatch;

	private NtpClock()
	{
		stopwatch = new Stopwatch();
		SetServerName(StringResolver.GetString(1913271205));
		SetRefreshInterval(Duration.FromMinutes(15L));
	}

	public string GetServerName()
	{
		return serverName;
	}

	public void SetServerName(string name)
	{
		serverName = name;
	}

	public Duration GetRefreshInterval()
	{
		return refreshInterval;
	}

	public void SetRefreshInterval(Duration interval)
	{
		refreshInterval = interval;
	}

	/// <summary>
	/// The first call, or any call after the refresh interval (15 minutes by default), queries the
	/// server. Other calls add the local elapsed time to the last server time.
	/// </summary>
	public Instant GetCurrentInstant()
	{
		Duration duration = Duration.FromTimeSpan(stopwatch.Elapsed);
		if (stopwatch.IsRunning && duration < GetRefreshInterval())
		{
			return cachedInstant + duration;
		}
		Instant result = (cachedInstant = QueryServerTime());
		// A failed query throws before this restart, so the next call queries again.
		stopwatch.Restart();
		return result;
	}

	private Instant QueryServerTime()
	{
		byte[] ntpData = new byte[48];
		// Only the first byte of the 48-byte request is set; the rest stays zero.
		ntpData[0] = 35;
		IPEndPoint endPoint = ResolveServerEndPoint();
		Socket socket = new Socket(endPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
		socket.Connect(endPoint);
		socket.ReceiveTimeout = 3000;
		socket.Send(ntpData);
		socket.Receive(ntpData);
		socket.Close();
		// Despite its name, fractionPart holds the transmit seconds here and is reused for the
		// fraction below.
		ulong fractionPart = BitConverter.ToUInt32(ntpData, 40);
		ulong rawFraction = BitConverter.ToUInt32(ntpData, 44);
		ulong seconds = SwapEndianness(fractionPart);
		fractionPart = SwapEndianness(rawFraction);
		// The fraction counts units of 1/2^32 second. Example: 2147483648 gives 500 ms. Times 1000
		// fits in a ulong because the fraction is below 2^32.
		long milliseconds = (long)seconds * 1000L + (long)(fractionPart * 1000uL / 4294967296uL);
		return Instant.FromUtc(1900, 1, 1, 0, 0) + Duration.FromMilliseconds(milliseconds);
	}

	private IPEndPoint ResolveServerEndPoint()
	{
		string name = GetServerName();
		// Host names use the first resolved address. Port 123 is the NTP port.
		return (!IPAddress.TryParse(name, out var address)) ? new IPEndPoint(Dns.GetHostEntry(name).AddressList[0], 123) : new IPEndPoint(address, 123);
	}

	/// <summary>
	/// Reverses byte order: 0x01020304 becomes 0x04030201, converting the packet's big-endian
	/// fields on a little-endian host.
	/// </summary>
	private static uint SwapEndianness(ulong value)
	{
		return (uint)(((value & 0xFF) << 24) + ((value & 0xFF00) << 8) + ((value & 0xFF0000) >> 8) + ((value & 0xFF000000uL) >> 24));
	}
}
