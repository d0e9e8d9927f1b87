/*
 * Binding target that shows the bound Bitmap on an ImageView, coercing the value first and
 * applying it on every set.
 */
using Android.Graphics;
using Android.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Targets;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
    public class ImageViewBitmapTargetBinding : BaseTargetBinding<ImageView, Bitmap>
    {
        public const string Bitmap = "Bitmap";

        protected override void OnSetValue()
        {
            base.OnSetValue();
            Target.SetImageBitmap(Value);
        }
    }
}
