/*
 * Converts loosely typed binding values to a declared type and finds the property a binding path
 * names, searching from the runtime type up its base chain and raising BindingException when no
 * type declares it.
 */
using System.Globalization;
using System.Reflection;
using Mobile.Core.Mvvm.Common.Exceptions;

namespace Mobile.Core.Mvvm.Common.Bindings.Extensions.Base;

// Reflection helpers the binding descriptions read and write their paths with.
public static class BindingValueExtensions
{
    public static object CoerceTo(this object value, Type type)
    {
        var underlying = Nullable.GetUnderlyingType(type);
        if (value == null)
        {
            // A null becomes the default of a non-nullable value type (null coerced to int gives
            // 0) and stays null for reference and Nullable types.
            return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
        }

        if (type.IsInstanceOfType(value))
        {
            return value;
        }

        // From here a Nullable target converts to its underlying type, so "5" coerced to int? goes
        // through ChangeType and yields 5.
        underlying ??= type;
        if (underlying == typeof(string))
        {
            return value.ToString();
        }

        if (underlying.IsEnum)
        {
            // Text is parsed as a member name, while a number is turned into the enum value with
            // that number.
            return value is string text ? Enum.Parse(underlying, text) : Enum.ToObject(underlying, value);
        }

        // Parsing uses the current culture, so "1,5" and "1.5" can convert differently; values
        // that are not IConvertible come back unchanged and the caller's cast decides.
        return value is IConvertible ? System.Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture) : value;
    }

    // The most derived declaration wins, so a property hidden with "new" is not ambiguous.
    public static PropertyInfo GetBindableProperty(this object owner, string name)
    {
        for (var type = owner.GetType(); type != null; type = type.BaseType)
        {
            var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (property != null)
            {
                return property;
            }
        }

        throw new BindingException($"{owner.GetType().Name} has no public property {name}");
    }
}
