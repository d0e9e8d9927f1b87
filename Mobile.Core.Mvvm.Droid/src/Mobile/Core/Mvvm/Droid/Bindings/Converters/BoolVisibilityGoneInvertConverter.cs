/*
 * Maps true to Gone and false to Visible, hiding the view without keeping its space; ConvertBack
 * gives true only for Gone, so Invisible reads back as false.
 */
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

namespace Mobile.Core.Mvvm.Droid.Bindings.Converters
{
    public class BoolVisibilityGoneInvertConverter : BaseBindingConverter<bool, ViewStates>
    {
        public override ViewStates Convert(bool value, object parameter)
        {
            return value ? ViewStates.Gone : ViewStates.Visible;
        }

        public override bool ConvertBack(ViewStates value, object parameter)
        {
            return value == ViewStates.Gone;
        }
    }
}
