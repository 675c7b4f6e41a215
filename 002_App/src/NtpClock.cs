/*
 * Exposes get and set accessors for the server host name and the refresh interval, reading and
 * writing the host and maxCacheAge fields directly without validation.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using NodaTime;

internal sealed partial class NtpClock : IClock
{
	public string GetServerName()
	{
		return host;
	}

	public void SetServerName(string name)
	{
		host = name;
	}

	public Duration GetRefreshInterval()
	{
		return maxCacheAge;
	}

	public void SetRefreshInterval(Duration interval)
	{
		maxCacheAge = interval;
	}
}
