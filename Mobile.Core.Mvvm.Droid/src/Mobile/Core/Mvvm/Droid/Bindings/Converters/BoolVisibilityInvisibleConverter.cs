using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

namespace Mobile.Core.Mvvm.Droid.Bindings.Converters
{
    public class BoolVisibilityInvisibleConverter : BaseBindingConverter<bool, ViewStates>
    {
        /// <summary>
        /// True hides the view with Invisible, so it keeps its layout space; ConvertBack returns
        /// true only for Invisible.
        /// </summary>
        public override ViewStates Convert(bool value, object parameter)
        {
            return value ? ViewStates.Invisible : ViewStates.Visible;
        }

        public override bool ConvertBack(ViewStates value, object parameter)
        {
            return value == ViewStates.Invisible;
        }
    }
}
