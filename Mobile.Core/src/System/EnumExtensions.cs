/*
 * Enum helpers: a display string from EnumStringAttribute, and all values of an enum type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System;

public static class EnumExtensions
{
    /// <summary>
    /// Values without a matching named field, such as combined flags, fall back to ToString().
    /// </summary>
    public static string GetStringValue(this Enum value)
    {
        var fieldInfo = value.GetType().GetRuntimeField(value.ToString());
        var attribute = fieldInfo?.GetCustomAttribute<EnumStringAttribute>();

        return attribute?.StringValue ?? value.ToString();
    }

    public static IEnumerable<T> GetEnum<T>()
    {
        return Enum.GetValues(typeof(T)).Cast<T>();
    }
}
