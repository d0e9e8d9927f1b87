/*
 * Copies text to the system clipboard. On Android 12 (API level S) and earlier it also shows a
 * short toast with the given message; later versions get no toast from this code.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid.Utility;

public class ClipboardUtility : IClipboardUtility
{
    public async Task CopyToClipboardAsync(string toastMessage, string fieldValue)
    {
        await Clipboard.SetTextAsync(fieldValue);

        if (Build.VERSION.SdkInt <= BuildVersionCodes.S)
        {
            Toast.MakeText(Application.Context, toastMessage, ToastLength.Short)
                .Show();
        }
    }
}
