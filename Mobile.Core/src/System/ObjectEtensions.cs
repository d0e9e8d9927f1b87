/*
 * Task helpers for timeouts, cancellation and outcome callbacks, plus a null test.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace System;

public static class ObjectEtensions
{
    public static bool IsNull(this object @object)
    {
        return @object == null;
    }

    /// <summary>
    /// On timeout the task is not stopped and keeps running; on the winning path, awaiting it
    /// rethrows its own exception.
    /// </summary>
    public static async Task TimeoutAfter(this Task task, int millisecondsTimeout)
    {
        if (task == await Task.WhenAny(task, Task.Delay(millisecondsTimeout)))
            await task;
        else
            throw new TimeoutException();
    }

    /// <summary>
    /// The continuation runs on the current scheduler; mainAction runs first whatever the outcome,
    /// then one of faulted, canceled or completed.
    /// </summary>
    public static void RunAsync(this Task task, Action mainAction = null, Action taskCompleted = null, Action taskCanceled = null, Action taskFaulted = null)
    {
        task.ContinueWith(t =>
        {
            mainAction?.Invoke();

            if (t.IsFaulted)
            {
                taskFaulted?.Invoke();
            }
            else if (t.IsCanceled)
            {
                taskCanceled?.Invoke();
            }
            else
            {
                taskCompleted?.Invoke();
            }
        });
    }

    /// <summary>
    /// Maps onSuccess to completed, onFailed to canceled and onException to faulted.
    /// </summary>
    public static void RunAsync(this Task task, Action onSuccess, Action onFailed, Action onException)
        => task.RunAsync(null, onSuccess, onFailed, onException);

    public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken cancellationToken)
    {
        var tcs = new TaskCompletionSource<bool>();

        // The registration completes tcs when the token fires, and disposing it afterwards unhooks
        // the callback; after a cancel the task itself keeps running.
        using (cancellationToken.Register(s => ((TaskCompletionSource<bool>)s).TrySetResult(true), tcs))
        {
            if (task != await Task.WhenAny(task, tcs.Task))
                throw new OperationCanceledException(cancellationToken);
        }

        return await task;
    }
}
