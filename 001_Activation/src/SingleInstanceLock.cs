/*
 * Blocks in the constructor until a mutex is acquired and releases it on Dispose; only a mutex
 * created here from a name is also disposed.
 */
using System;
using System.Threading;

internal sealed class SingleInstanceLock : IDisposable
{
	public SingleInstanceLock(string name)
	{
		this.mutex = new Mutex(false, name);
		this.ownsMutex = true;
		this.mutex.WaitOne();
	}

	public SingleInstanceLock(Mutex mutex)
	{
		this.mutex = mutex;
		if (this.mutex != null)
		{
			this.mutex.WaitOne();
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	private void Dispose(bool disposing)
	{
		if (disposing && this.mutex != null)
		{
			// ReleaseMutex throws unless called on the thread that acquired the mutex.
			this.mutex.ReleaseMutex();
			if (this.ownsMutex)
			{
				this.mutex.Dispose();
			}
			this.mutex = null;
		}
	}

	private Mutex mutex;

	private bool ownsMutex;
}
