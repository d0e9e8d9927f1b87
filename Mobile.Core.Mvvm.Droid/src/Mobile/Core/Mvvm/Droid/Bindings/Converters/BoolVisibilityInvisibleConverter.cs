using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

namespace Mobile.Core.Mvvm.Droid.Bindings.Converters
{
    public class BoolVisibilityInvisibleConverter : BaseBindingConverter<bool, ViewStates>
    {
        /// <summary>
        /// True shows the view and false hides it with Invisible, so it keeps its layout space;
        /// ConvertBack returns true only for Visible.
        /// </summary>
        public override ViewStates Convert(bool value, object parameter)
        {
            return value ? ViewStates.Visible : ViewStates.Invisible;
        }

        public override bool ConvertBack(ViewStates value, object parameter)
        {
            return value == ViewStates.Visible;
        }
    }
}
