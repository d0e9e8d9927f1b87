using System.Globalization;

namespace Mobile.Core.Mvvm.Common.Extensions;

public static class ObjectExtensions
{
    // null, false, zero (numbers and enums) and empty text read false; any other object reads true.
    public static bool ConvertToBool(this object value)
    {
        return value switch
        {
            null => false,
            bool flag => flag,
            string text => text.Length > 0,
            Enum or sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal =>
                System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0,
            _ => true
        };
    }
}
