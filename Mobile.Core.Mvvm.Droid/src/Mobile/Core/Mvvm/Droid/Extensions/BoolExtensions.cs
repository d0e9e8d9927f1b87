/*
 * Turns a bool into a view state: true gives Visible and false gives Gone, never Invisible.
 */
using Android.Views;

namespace Mobile.Core.Mvvm.Droid.Extensions
{
    public static class BoolExtensions
    {
        public static ViewStates ToVisibilityGone(this bool value)
        {
            return value ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
