/*
 * Keeps Windows awake while a SleepInhibitor is alive. Its constructor starts a background task
 * that asks SetThreadExecutionState to keep the system and display on. Dispose signals that task
 * to stop, waits for it, then frees the event and the task. A failed request throws a
 * TrackedException carrying the Win32 error code.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

internal static partial class PowerManager
{
	[DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState", CharSet = CharSet.Auto, SetLastError = true)]
	private static extern PowerManager.ExecutionState SetThreadExecutionState(PowerManager.ExecutionState state);

	private static void PreventSleep(bool awayMode)
	{
		PowerManager.ExecutionState state = PowerManager.ExecutionState.Continuous | PowerManager.ExecutionState.SystemRequired;
		// When awayMode is true, the system keeps running but the display may turn off;
		// StartKeepAlive always passes false.
		if (!awayMode)
		{
			state |= PowerManager.ExecutionState.DisplayRequired;
		}
		else
		{
			state |= PowerManager.ExecutionState.AwayModeRequired;
		}
		// The API returns the previous state, or zero on failure; SetLastError lets
		// GetLastWin32Error read the code right after the call.
		if (PowerManager.SetThreadExecutionState(state) == 0)
		{
			throw new TrackedException(StringTable.Get(-2074899235), string.Format(StringTable.Get(-2074899224), Marshal.GetLastWin32Error()));
		}
	}

	private static Task StartKeepAlive(WaitHandle stopSignal)
	{
		return Task.Run(delegate ()
		{
			// Renews at once, then every 120000 ms (two minutes) until stopSignal is set, and then
			// clears the state on this same thread. A failed renewal faults the task.
			do
			{
				PowerManager.PreventSleep(false);
			}
			while (!stopSignal.WaitOne(120000));
			PowerManager.SetThreadExecutionState(PowerManager.ExecutionState.Continuous);
		});
	}

	/// <summary>
	/// The Win32 ES_* flags of SetThreadExecutionState.
	/// </summary>
	[Flags]
	private enum ExecutionState : uint
	{
		SystemRequired = 1u,
		DisplayRequired = 2u,
		AwayModeRequired = 0x40u,
		Continuous = 0x80000000u
	}

	public sealed class SleepInhibitor : IDisposable
	{
		public SleepInhibitor()
		{
			this.keepAliveTask = PowerManager.StartKeepAlive(this.stopSignal);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (this.stopSignal != null)
			{
				this.stopSignal.Set();
				// Waits up to two minutes for the task to finish and clear the state.
				this.keepAliveTask.Wait(120000);
				this.stopSignal.Dispose();
				this.stopSignal = null;
			}
			// Both fields are nulled once released, so a second Dispose does nothing.
			if (this.keepAliveTask != null)
			{
				this.keepAliveTask.Dispose();
				this.keepAliveTask = null;
			}
		}

		private Task keepAliveTask;

		private ManualResetEvent stopSignal = new ManualResetEvent(false);
	}
}
