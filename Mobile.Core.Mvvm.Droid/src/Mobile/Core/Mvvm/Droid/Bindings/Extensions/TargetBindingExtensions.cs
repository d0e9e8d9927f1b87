/*
 * Returns the target-property names that AndroidTargetBindingsFactory registers bindings under,
 * written as extension methods so only matching view types offer them. The receiver is never read,
 * so a call on a null view still returns the name.
 */
using Android.Views;
using Android.Widget;
using Mobile.Core.Mvvm.Droid.Bindings.Targets;

namespace Mobile.Core.Mvvm.Droid.Bindings.Extensions
{
    public static class TargetBindingExtensions
    {
        /// <summary>
        /// Returns a literal rather than ViewClickBinding.Click, so the two must stay equal for
        /// this name to match the click registration.
        /// </summary>
        public static string BindClick(this View b)
        {
            return "Click";
        }

        public static string BindLongClick(this View b)
        {
            return ViewLongClickBinding.LongClick;
        }

        public static string BindEnabled(this IMenuItem b)
        {
            return "Enabled";
        }

        public static string BindVisible(this IMenuItem b)
        {
            return "Visible";
        }

        /// <summary>
        /// BindVisible exists for both IMenuItem and View; the receiver's static type picks the
        /// overload, and this one returns ViewVisibleBinding.Visible.
        /// </summary>
        public static string BindVisible(this View b)
        {
            return ViewVisibleBinding.Visible;
        }

        public static string BindHidden(this View b)
        {
            return ViewHiddenBinding.Hidden;
        }

        public static string BindTextColor(this TextView b)
        {
            return "TextColor";
        }

        public static string BindBitmap(this ImageView imageView)
        {
            return "Bitmap";
        }

        public static string BindDrawable(this ImageView imageView)
        {
            return "Drawable";
        }

        public static string BindDrawableId(this ImageView imageView)
        {
            return "DrawableId";
        }

        public static string BindDrawableName(this ImageView imageView)
        {
            return "DrawableName";
        }

        public static string BindResourceName(this ImageView imageView)
        {
            return "ResourceName";
        }

        public static string BindAssetImagePath(this ImageView imageView)
        {
            return "AssetImagePath";
        }
    }
}
