/*
 * Captures the outcome of a BackgroundWorker run as exactly one of cancelled, error or result,
 * leaving the other two at their defaults.
 */
using System.ComponentModel;
using System;

#nullable enable

public sealed class WorkerResult
{
    private object result;
    private bool cancelled;
    private Exception error;

    public WorkerResult(RunWorkerCompletedEventArgs eventArgs)
    {
        // Cancellation and error are checked before Result is read, because
        // RunWorkerCompletedEventArgs.Result throws when either is set.
        if (eventArgs.Cancelled)
        {
            SetCancelled(true);
        }
        else if (eventArgs.Error != null)
        {
            SetError(eventArgs.Error);
        }
        else
        {
            SetResult(eventArgs.Result);
        }
    }

    public object GetResult()
    {
        return result;
    }

    private void SetResult(object value)
    {
        result = value;
    }

    public bool IsCancelled()
    {
        return cancelled;
    }

    private void SetCancelled(bool value)
    {
        cancelled = value;
    }

    public Exception? GetError()
    {
        return error;
    }

    private void SetError(Exception value)
    {
        error = value;
    }

    public bool HasError()
    {
        return GetError() != null;
    }
}
