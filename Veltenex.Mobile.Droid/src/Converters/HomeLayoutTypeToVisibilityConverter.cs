/*
 * One-way converter that shows a view only when the home screen uses the list layout; converting
 * back throws.
 */
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using Veltenex.Mobile.Core.Managers.Preferences;
using System;
using Android.Views;

namespace Veltenex.Mobile.Droid.Converters;

public class HomeLayoutTypeToVisibilityConverter : BaseBindingConverter<HomeLayoutType, ViewStates>
{
    public override ViewStates Convert(HomeLayoutType value, object parameter)
    {
        // Every other layout type gives Gone, which removes the view from layout instead of just
        // hiding it.
        return value == HomeLayoutType.ListLayout
            ? ViewStates.Visible
            : ViewStates.Gone;
    }

    public override HomeLayoutType ConvertBack(ViewStates value, object parameter)
    {
        throw new NotImplementedException();
    }
}
