using Android.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Targets;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
    /// <summary>
    /// The value is a resource name with its type, e.g. "drawable/icon" or "mipmap/logo".
    /// </summary>
    public class ImageViewResourceNameTargetBinding : BaseTargetBinding<ImageView, string>
    {
        public const string ResourceName = "ResourceName";

        protected override void OnSetValue()
        {
            base.OnSetValue();
            Target.SetImageResource(string.IsNullOrEmpty(Value)
                ? 0
                : Target.Resources.GetIdentifier(Value, null, Target.Context.PackageName));
        }
    }
}
