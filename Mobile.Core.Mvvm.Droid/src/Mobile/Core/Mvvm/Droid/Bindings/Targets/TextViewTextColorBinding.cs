using Android.Graphics;
using Android.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Targets;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
    /// <summary>
    /// The value is a colour as an ARGB int.
    /// </summary>
    public class TextViewTextColorBinding : BaseTargetBinding<TextView, int>
    {
        public const string TextColor = "TextColor";

        protected override void OnSetValue()
        {
            base.OnSetValue();
            Target.SetTextColor(new Color(Value));
        }
    }
}
