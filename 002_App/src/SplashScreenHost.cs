/*
 * Shows a WPF splash screen while an action runs on a background task, then keeps it open until a
 * minimum duration has passed. When the action ends, it signals an optional wait handle and closes
 * the screen with a 300 ms fade. The syncRoot lock guards the isShown flag, so only one display
 * runs at a time.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

public sealed class SplashScreenHost : SplashScreen
{
	private bool isShown;

	private EventWaitHandle completedHandle;

	private readonly object syncRoot = new object();

	public SplashScreenHost(string resourceName, EventWaitHandle completedHandle = null)
		: base(Assembly.GetCallingAssembly(), resourceName)
	{
		this.completedHandle = completedHandle;
	}

	public void ShowWhile(TimeSpan minimumDuration, Action action)
	{
		ArgumentGuard.NotNull(action, StringResolver.GetString(1913271194));
		lock (syncRoot)
		{
			// A call made while the screen is already shown is ignored, and its action never runs.
			if (!isShown)
			{
				isShown = true;
				Stopwatch timer = new Stopwatch();
				timer.Start();
				Show(false, false);
				Task.Run(delegate
				{
					try
					{
						action();
					}
					catch (Exception innerException)
					{
						TrackedException exception = new TrackedException(StringResolver.GetString(1913271277), innerException);
						AppLogger.ReportException(exception);
						// Rethrowing faults the task, so the stopwatch is never stopped and the
						// continuation reads its still-running elapsed time.
						throw;
					}
					timer.Stop();
					return timer.Elapsed;
				}).ContinueWith(delegate(Task<TimeSpan> task)
				{
					// A failed action is already logged; the screen still closes.
					CloseAfter(task.IsFaulted ? timer.Elapsed : task.Result, minimumDuration);
				});
			}
		}
	}

	private void CloseAfter(TimeSpan elapsed, TimeSpan minimumDuration)
	{
		// For example, a 2 s minimum and a 1.5 s action give a 500 ms sleep; an action longer than
		// the minimum gives a negative value and no sleep.
		TimeSpan remaining = minimumDuration - elapsed;
		int milliseconds = (int)remaining.TotalMilliseconds;
		if (milliseconds > 0)
		{
			Thread.Sleep(milliseconds);
		}
		completedHandle?.Set();
		lock (syncRoot)
		{
			this.Close(TimeSpan.FromMilliseconds(300.0));
			// Resetting the flag lets ShowWhile display the screen again.
			isShown = false;
		}
	}
}
