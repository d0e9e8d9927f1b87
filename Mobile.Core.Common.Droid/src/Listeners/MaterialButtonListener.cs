/*
 * Passes a Material date picker's confirmed selection to a .NET callback as a date.
 */
using Google.Android.Material.DatePicker;

namespace Mobile.Core.Common.Droid.Listeners;

public class MaterialButtonListener : Java.Lang.Object, IMaterialPickerOnPositiveButtonClickListener
{
    private Action<DateTime> callback;

    public MaterialButtonListener(Action<DateTime> callback)
    {
        this.callback = callback;
    }

    public void OnPositiveButtonClick(Java.Lang.Object obj)
    {
        // The selection arrives as a boxed Java number of Unix milliseconds. It is read at UTC,
        // and only its date part, at midnight, is passed on.
        var dateTimeOffset = DateTimeOffset.FromUnixTimeMilliseconds((long)(Java.Lang.Number)obj);
        callback.Invoke(dateTimeOffset.Date);
    }
}
