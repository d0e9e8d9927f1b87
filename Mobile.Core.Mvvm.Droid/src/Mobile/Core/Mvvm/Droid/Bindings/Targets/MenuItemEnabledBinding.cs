/*
 * Binding target that enables or disables an Android menu item from the bound value, read through
 * ConvertToBool, on every value set.
 */
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Targets;
using Mobile.Core.Mvvm.Common.Extensions;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
    public class MenuItemEnabledBinding : BaseTargetBinding<IMenuItem, object>
    {
        public const string Enabled = "Enabled";

        protected override void OnSetValue()
        {
            base.OnSetValue();
            Target.SetEnabled(Value.ConvertToBool());
        }
    }
}
