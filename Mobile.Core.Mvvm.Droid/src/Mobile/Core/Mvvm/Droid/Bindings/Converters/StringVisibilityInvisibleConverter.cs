/*
 * Shows the view for any non-empty string, whitespace included, and uses Invisible, which keeps
 * layout space, for null or empty text; ConvertBack returns an empty string for every state.
 */
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

namespace Mobile.Core.Mvvm.Droid.Bindings.Converters
{
    public class StringVisibilityInvisibleConverter : BaseBindingConverter<string, ViewStates>
    {
        public override ViewStates Convert(string value, object parameter)
        {
            return !string.IsNullOrEmpty(value) ? ViewStates.Visible : ViewStates.Invisible;
        }

        public override string ConvertBack(ViewStates value, object parameter)
        {
            return string.Empty;
        }
    }
}
