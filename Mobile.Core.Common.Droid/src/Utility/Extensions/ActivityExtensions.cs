/*
 * Extension helpers for an Activity. One runs an action on the UI thread, either at once when the
 * current looper is the main looper or queued through RunOnUiThread otherwise. The other reads the
 * screen width in pixels through the API that suits the device's SDK level.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Mobile.Core.Common.Droid.Utility.Extensions
{
    public static class ActivityExtensions
    {
        public static void EnsureInvokeOnUIThread(this Activity activity, Action action)
        {
            if (Looper.MainLooper == Looper.MyLooper())
            {
                action?.Invoke();
            }
            else
            {
                // When the activity is null, nothing is queued and the action never runs.
                activity?.RunOnUiThread(() => action());
            }
        }

        public static int GetScreenWidth(this Activity activity)
        {
            // From SDK 30 up, the width comes from the current window metrics bounds. Older
            // devices fill a DisplayMetrics from the default display instead.
            if ((int)Build.VERSION.SdkInt >= 30) // On 30 or higher
            {
                IWindowManager wManager = activity.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                return wManager.CurrentWindowMetrics.Bounds.Width();
            }
            else // on 30 below
            {
                DisplayMetrics matrix = new DisplayMetrics();
                activity.WindowManager.DefaultDisplay.GetMetrics(matrix);
                return matrix.WidthPixels;
            }
        }
    }
}
