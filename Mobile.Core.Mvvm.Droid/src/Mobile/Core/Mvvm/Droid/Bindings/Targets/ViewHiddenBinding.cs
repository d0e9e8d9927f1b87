/*
 * Hides a view with Gone when the bound value converts to true and shows it otherwise, after the
 * base class handles the new value.
 */
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Targets;
using Mobile.Core.Mvvm.Common.Extensions;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
    public class ViewHiddenBinding : BaseTargetBinding<View, object>
    {
        public const string Hidden = "Hidden";

        protected override void OnSetValue()
        {
            base.OnSetValue();

            Target.Visibility = Value.ConvertToBool() ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
