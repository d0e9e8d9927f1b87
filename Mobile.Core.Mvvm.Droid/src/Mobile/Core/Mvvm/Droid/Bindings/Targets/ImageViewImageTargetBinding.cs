using Android.Graphics;
using Android.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Targets;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
    /// <summary>
    /// The value is the path of an image file; a missing or unreadable file clears the image.
    /// </summary>
    public class ImageViewImageTargetBinding : BaseTargetBinding<ImageView, string>
    {
        public const string AssetImagePath = "AssetImagePath";

        protected override void OnSetValue()
        {
            base.OnSetValue();
            Target.SetImageBitmap(string.IsNullOrEmpty(Value) ? null : BitmapFactory.DecodeFile(Value));
        }
    }
}
