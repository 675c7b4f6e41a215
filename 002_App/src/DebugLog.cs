/*
 * Drops every message; calls are compiled only when DEBUG is defined.
 */
using System.Diagnostics;

internal sealed class DebugLog {
	[Conditional ("DEBUG")]
	public static void Write (string message)
	{
	}
}
