/*
 * Shows a view when the bound value converts to true and sets Gone otherwise, removing it from
 * layout, after the base class handles the new value.
 */
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Targets;
using Mobile.Core.Mvvm.Common.Extensions;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
    public class ViewVisibleBinding : BaseTargetBinding<View, object>
    {
        public const string Visible = "Visible";

        protected override void OnSetValue()
        {
            base.OnSetValue();

            Target.Visibility = Value.ConvertToBool() ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
