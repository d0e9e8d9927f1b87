/*
 * Runs a .NET Action whenever an Android dialog is cancelled, ignoring which dialog it was.
 */
using Android.Content;

namespace Mobile.Core.Common.Droid.Listeners;

public class DialogInterfaceOnCancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
{
    private Action callback;

    public DialogInterfaceOnCancelListener(Action callback)
    {
        this.callback = callback;
    }

    public void OnCancel(IDialogInterface? dialog)
    {
        callback.Invoke();
    }
}
