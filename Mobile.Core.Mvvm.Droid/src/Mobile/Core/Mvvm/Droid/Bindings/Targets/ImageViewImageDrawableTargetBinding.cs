/*
 * Binding target that sets the bound Drawable as an ImageView's image each time a value arrives; a
 * null value reaches SetImageDrawable as null.
 */
using Android.Graphics.Drawables;
using Android.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Targets;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
    public class ImageViewImageDrawableTargetBinding : BaseTargetBinding<ImageView, Drawable>
    {
        public const string Drawable = "Drawable";

        protected override void OnSetValue()
        {
            base.OnSetValue();
            Target.SetImageDrawable(Value);
        }
    }
}
