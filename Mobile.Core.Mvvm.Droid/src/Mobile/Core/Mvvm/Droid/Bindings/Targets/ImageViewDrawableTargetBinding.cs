using Android.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Targets;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
    /// <summary>
    /// The value is a drawable resource id; 0 or -1 (no icon) clears the image.
    /// </summary>
    public class ImageViewDrawableTargetBinding : BaseTargetBinding<ImageView, int>
    {
        public const string DrawableId = "DrawableId";

        protected override void OnSetValue()
        {
            base.OnSetValue();
            Target.SetImageResource(Value == -1 ? 0 : Value);
        }
    }
}
