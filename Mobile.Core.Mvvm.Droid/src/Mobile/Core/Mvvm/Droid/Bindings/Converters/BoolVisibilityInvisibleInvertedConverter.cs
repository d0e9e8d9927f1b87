/*
 * Inverted bool-to-visibility converter for Android views, where Invisible hides the view but
 * keeps its layout space, unlike Gone, which removes it from layout.
 */
using System;
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

namespace Mobile.Core.Mvvm.Droid.Bindings.Converters
{
    public class BoolVisibilityInvisibleInvertedConverter : BaseBindingConverter<bool, ViewStates>
    {
        /// <summary>
        /// True gives Invisible and false gives Visible, the inverse of
        /// BoolVisibilityInvisibleConverter.
        /// </summary>
        public override ViewStates Convert(bool value, object parameter)
        {
            return value ? ViewStates.Invisible : ViewStates.Visible;
        }

        public override bool ConvertBack(ViewStates value, object parameter)
        {
            throw new NotImplementedException();
        }
    }
}
