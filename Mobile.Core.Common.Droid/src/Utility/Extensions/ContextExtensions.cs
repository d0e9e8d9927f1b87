/*
 * Context helpers that show or hide the soft keyboard for a view and convert between dp and px
 * using the display density.
 */
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;

namespace Mobile.Core.Common.Droid.Utility.Extensions
{
    public static class ContextExtensions
    {
        public static void HideKeyboard(this Context Context, View v)
        {
            var inputMethodManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
        }

        public static void ShowKeyboard(this Context Context, View v)
        {
            var inputMethodManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
            inputMethodManager.ShowSoftInput(v, ShowFlags.Implicit);
        }

        public static int DpToPx(this Context Context, float dp)
        {
            // The scale is DensityDpi / 160, so at 480 dpi it is 3.0 and 10.5 dp gives 31.5. The
            // int cast truncates this to 31.
            return (int)(dp * ((int)Context.Resources.DisplayMetrics.DensityDpi / 160f));
        }

        public static float PxToDp(this Context Context, int px)
        {
            // This is the inverse conversion without truncation: at 480 dpi, 31 px gives about
            // 10.33 dp.
            return px / ((int)Context.Resources.DisplayMetrics.DensityDpi / 160f);
        }
    }
}
