/*
 * Callback type that reports whether a text was ellipsized (true) or not.
 */
using Android.Text;

namespace Mobile.Core.Common.Droid.Views
{
    public delegate void EllipsizeEvent(bool ellipsized);
}
