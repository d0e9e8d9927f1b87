/*
 * Click listener that runs an action with debounce and logs the click.
 */
using Android.OS;
using Android.Views;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Mobile.Core.Common.Droid.Listeners;

public class ViewOnClickListener : Java.Lang.Object, View.IOnClickListener
{
    readonly Action _action;
    readonly int _delayMs;
    private long _lastClickTime;

    public ViewOnClickListener(Action action, int delayMs = 1000)
    {
        _action = action;
        _delayMs = delayMs;
    }

    public void OnClick(View? view)
    {
        var logger = TinyIoCContainer.Current.Resolve<ILogger>();
        // The action runs only when more than _delayMs has passed since the previous click.
        // Suppressed clicks also update the time. With 1000 ms, clicks at 5000, 5600 and 6200 run
        // only the first.
        if (SystemClock.ElapsedRealtime() - _lastClickTime > _delayMs) _action?.Invoke();
        _lastClickTime = SystemClock.ElapsedRealtime();
        // An Id of -1 means the view has no resource id, so the action target's type name is
        // logged instead.
        var logMessage = view.Id == -1
            ? "Clicked Action: " + _action?.Target?.GetType()?.FullName
            : "Clicked Resource: " + view.Resources?.GetResourceName(view.Id);
        logger.Info(logMessage);
    }
}
