/*
 * Maps a bool to an Android view state through the ToVisibilityGone extension; ConvertBack gives
 * true only for Visible, so both Invisible and Gone read back as false.
 */
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using Mobile.Core.Mvvm.Droid.Extensions;

namespace Mobile.Core.Mvvm.Droid.Bindings.Converters
{
    public class BoolVisibilityGoneConverter : BaseBindingConverter<bool, ViewStates>
    {
        public override ViewStates Convert(bool value, object parameter)
        {
            return value.ToVisibilityGone();
        }

        public override bool ConvertBack(ViewStates value, object parameter)
        {
            return value == ViewStates.Visible;
        }
    }
}
