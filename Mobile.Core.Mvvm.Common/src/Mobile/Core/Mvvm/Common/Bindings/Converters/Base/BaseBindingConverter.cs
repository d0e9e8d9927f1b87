/*
 * Typed base for binding converters. Calls through the untyped interface first coerce the value
 * and the parameter to the declared types with CoerceTo, then pass them to the typed Convert or
 * ConvertBack. The two-argument form takes object as its parameter type, so any parameter passes
 * through unchanged.
 */
using Mobile.Core.Mvvm.Common.Bindings.Extensions.Base;

namespace Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

public abstract class BaseBindingConverter<TFrom, TTo, TParameter> : IBindingConverter
{
    public abstract TTo Convert(TFrom value, TParameter parameter);

    public abstract TFrom ConvertBack(TTo value, TParameter parameter);

    object IBindingConverter.Convert(object value, object parameter) =>
        Convert((TFrom)value.CoerceTo(typeof(TFrom)), (TParameter)parameter.CoerceTo(typeof(TParameter)));

    object IBindingConverter.ConvertBack(object value, object parameter) =>
        ConvertBack((TTo)value.CoerceTo(typeof(TTo)), (TParameter)parameter.CoerceTo(typeof(TParameter)));
}

public abstract class BaseBindingConverter<TFrom, TTo> : BaseBindingConverter<TFrom, TTo, object>
{
}
