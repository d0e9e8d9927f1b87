/*
 * Long-click listener that runs an action and logs which resource or action target was used.
 */
using Android.Views;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Mobile.Core.Common.Droid.Listeners;

public class ViewOnLongClickListener : Java.Lang.Object, View.IOnLongClickListener
{
    readonly Action _action;

    public ViewOnLongClickListener(Action action)
    {
        _action = action;
    }

    public bool OnLongClick(View? view)
    {
        var logger = TinyIoCContainer.Current.Resolve<ILogger>();
        _action?.Invoke();
        var logMessage = view.Id == -1
            ? "Clicked Action: " + _action?.Target?.GetType()?.FullName
            : "Clicked Resource: " + view.Resources?.GetResourceName(view.Id);
        logger.Info(logMessage);
        // Returning true marks the long click as consumed, so Android does no further long-click
        // handling for it.
        return true;
    }
}
