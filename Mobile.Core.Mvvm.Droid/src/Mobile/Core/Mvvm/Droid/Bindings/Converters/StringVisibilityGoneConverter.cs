/*
 * Shows the view when the string has any characters, whitespace included, and uses Gone for null
 * or empty text; ConvertBack returns an empty string for every state.
 */
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

namespace Mobile.Core.Mvvm.Droid.Bindings.Converters
{
    public class StringVisibilityGoneConverter : BaseBindingConverter<string, ViewStates>
    {
        public override ViewStates Convert(string value, object parameter)
        {
            return !string.IsNullOrEmpty(value) ? ViewStates.Visible : ViewStates.Gone;
        }

        public override string ConvertBack(ViewStates value, object parameter)
        {
            return string.Empty;
        }
    }
}
