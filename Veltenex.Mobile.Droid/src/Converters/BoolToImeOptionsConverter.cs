/*
 * Binding converter that picks the keyboard's action key from a bool and maps that key back to a
 * bool.
 */
using Android.Views.InputMethods;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

namespace Veltenex.Mobile.Droid.Converters;

public class BoolToImeOptionsConverter : BaseBindingConverter<bool, ImeAction>
{
    public override ImeAction Convert(bool value, object parameter)
    {
        return value ? ImeAction.Done : ImeAction.Next;
    }

    public override bool ConvertBack(ImeAction value, object parameter)
    {
        // Any action other than Done converts back to false, not only Next.
        return value == ImeAction.Done;
    }
}
