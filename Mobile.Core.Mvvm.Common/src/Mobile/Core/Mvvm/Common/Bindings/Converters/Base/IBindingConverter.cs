/*
 * Untyped two-way value conversion that the binding layer calls converters through.
 */
namespace Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

public interface IBindingConverter
{
    object Convert(object value, object parameter);

    object ConvertBack(object value, object parameter);
}
