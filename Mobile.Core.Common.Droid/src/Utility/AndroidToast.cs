/*
 * Shows a platform toast over the current activity, switching to the UI thread first. Any length
 * other than Long maps to Short, and the theme argument is not used.
 */
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Utilities;
using Mobile.Core.Common.Droid.Utility.Extensions;

namespace Mobile.Core.Common.Droid.Utility
{
    public class AndroidToast : IToast
    {
        public void ShowToast(string message, CoreToastLength toastLength, CoreToastTheme toastTheme = CoreToastTheme.Light)
        {
            Platform.CurrentActivity.EnsureInvokeOnUIThread(() =>
            {
                Android.Widget.Toast.MakeText(Platform.CurrentActivity, message, toastLength == CoreToastLength.Long ? Android.Widget.ToastLength.Long : Android.Widget.ToastLength.Short)?.Show();
            });
        }
    }
}
