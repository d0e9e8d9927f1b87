/*
 * Binding target that shows or hides an Android menu item from the bound value, read through
 * ConvertToBool, on every value set.
 */
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Targets;
using Mobile.Core.Mvvm.Common.Extensions;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
    public class MenuItemVisibleBinding : BaseTargetBinding<IMenuItem, object>
    {
        public const string Visible = "Visible";

        protected override void OnSetValue()
        {
            base.OnSetValue();
            Target.SetVisible(Value.ConvertToBool());
        }
    }
}
