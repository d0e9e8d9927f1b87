/*
 * Maps an int to an Android view state one way: zero or any negative value hides the view as Gone,
 * positive values make it Visible, and converting back is not supported.
 */
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

namespace Mobile.Core.Mvvm.Droid.Converters
{
    public class IntToVisibilityConverter : BaseBindingConverter<int, ViewStates>
    {
        public override ViewStates Convert(int value, object parameter)
        {
            return value <= 0 ? ViewStates.Gone : ViewStates.Visible;
        }

        public override int ConvertBack(ViewStates value, object parameter)
        {
            throw new NotSupportedException();
        }
    }
}
