/*
 * Copies the outcome of a Google Play services Task into a .NET TaskCompletionSource: cancelled,
 * succeeded with its result, or failed with its exception. Because the Set methods throw on an
 * already completed source, each source can receive only one outcome.
 */
using Android.Gms.Tasks;
using Android.Runtime;

namespace Mobile.Core.Common.Droid.Utility.BarcodeScanning;

public class TaskCompleteListener : Java.Lang.Object, IOnCompleteListener
{
    private readonly TaskCompletionSource<Java.Lang.Object?> _taskCompletionSource;

    public TaskCompleteListener(TaskCompletionSource<Java.Lang.Object?> tcs)
    {
        _taskCompletionSource = tcs;
    }

    public void OnComplete(Android.Gms.Tasks.Task task)
    {
        if (task.IsCanceled)
            _taskCompletionSource.SetCanceled();
        else if (task.IsSuccessful)
            _taskCompletionSource.SetResult(task.Result);
        else
            _taskCompletionSource.SetException(task.Exception!);
    }
}
