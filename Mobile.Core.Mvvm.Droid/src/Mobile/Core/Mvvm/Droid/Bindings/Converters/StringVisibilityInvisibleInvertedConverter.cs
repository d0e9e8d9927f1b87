/*
 * Null or empty text shows the view, and any other text, whitespace included, makes it Invisible
 * while keeping its space; ConvertBack returns an empty string for every state.
 */
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

namespace Mobile.Core.Mvvm.Droid.Bindings.Converters
{
    public class StringVisibilityInvisibleInvertedConverter : BaseBindingConverter<string, ViewStates>
    {
        public override ViewStates Convert(string value, object parameter)
        {
            return !string.IsNullOrEmpty(value) ? ViewStates.Invisible : ViewStates.Visible;
        }

        public override string ConvertBack(ViewStates value, object parameter)
        {
            return string.Empty;
        }
    }
}
