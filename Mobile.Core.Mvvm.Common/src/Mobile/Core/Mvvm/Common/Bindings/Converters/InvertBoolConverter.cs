/*
 * Two-way boolean negation; because CoerceTo runs first, a null value reads as false and becomes
 * true.
 */
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

namespace Mobile.Core.Mvvm.Common.Bindings.Converters;

public class InvertBoolConverter : BaseBindingConverter<bool, bool>
{
    public override bool Convert(bool value, object parameter) => !value;

    public override bool ConvertBack(bool value, object parameter) => !value;
}
