/*
 * Declares helpers that wrap a caller's work in offline handling and loading UI. Most methods take
 * the work as a delegate, and one takes a Task value; most also take optional messages. The
 * variants differ in whether they show a progress dialog or a GIF animation sized by width and
 * height. They also differ in whether they take an IConnectivityStatus and a checkConnectivity
 * flag, and whether they accept a fallback task for offline use.
 */
using System;
using System.Threading.Tasks;
using TinyIoC;

namespace Mobile.Core.Utilities;

public interface IRunWithConnectivity
{
    Task<T> RunOffline<T>(Func<Task<T>> task, string errorMsg = null);

    Task RunOffline(Func<Task> task);

    Task<T> RunOfflineConnectivityWithDialog<T>(IConnectivityStatus connectivityStatus, Func<Task<T>> task,
                                                bool checkConnectivity, string progressDialogMsg = null, string offlineMsg = null, Func<Task<T>> fallbackOfflineTask = null);

    Task<T> RunOfflineWithDialog<T>(Func<Task<T>> task, string progressDialogMsg = null, string offLineMessage = null);

    /// <summary>
    /// This overload receives a Task rather than a delegate, so the work may already be running
    /// when the method is called.
    /// </summary>
    Task RunOfflineWithDialog(Task task, string progressDialogMsg = null);

    void RunWithProgressDialog(string progressText, Action action);

    Task RunWithProgressDialog(string progressText, Func<Task> task);

    Task<T> RunWithProgressDialog<T>(string progressText, Func<Task<T>> func);

    Task RunWithGifLoadingAnimation(Func<Task> task, float width, float height, string progressText, string offlineMsg = null, bool underToolbar = false, bool showNotification = false, int identifier = 0);

    Task<T> RunWithGifLoadingAnimation<T>(Func<Task<T>> task, float width, float height, string progressText, string offlineMsg = null, bool underToolbar = false, bool showNotification = false, int identifier = 0);

    Task<T> RunOfflineConnectivityWithGifAnimation<T>(IConnectivityStatus connectivityStatus, Func<Task<T>> task,
                                                      bool checkConnectivity, float width, float height, string progressText = null, string genericErrorMsg = null, Func<Task<T>> fallbackOfflineTask = null, string offlineMsg = null, bool underToolbar = false);
}
