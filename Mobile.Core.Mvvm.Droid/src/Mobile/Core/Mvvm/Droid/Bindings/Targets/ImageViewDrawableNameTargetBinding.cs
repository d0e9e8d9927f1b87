using Android.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Targets;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
    /// <summary>
    /// The value is the name of a drawable resource of the app.
    /// </summary>
    public class ImageViewDrawableNameTargetBinding : BaseTargetBinding<ImageView, string>
    {
        public const string DrawableName = "DrawableName";

        protected override void OnSetValue()
        {
            base.OnSetValue();
            Target.SetImageResource(string.IsNullOrEmpty(Value)
                ? 0
                : Target.Resources.GetIdentifier(Value, "drawable", Target.Context.PackageName));
        }
    }
}
