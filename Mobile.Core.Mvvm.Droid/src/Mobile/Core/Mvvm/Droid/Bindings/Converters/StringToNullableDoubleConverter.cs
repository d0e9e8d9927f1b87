/*
 * Converts text to a nullable double and back, with text that cannot be parsed becoming null.
 */
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;

namespace Mobile.Core.Mvvm.Droid.Bindings.Converters
{
    public class StringToNullableDoubleConverter: BaseBindingConverter<string, double?>
    {
        public override double? Convert(string value, object parameter)
        {
            // TryParse uses the current culture; null, empty or non-numeric text such as "abc"
            // fails, so the method returns null.
            if (double.TryParse(value, out var result))
            {
                return result;
            }

            return null;
        }

        public override string ConvertBack(double? value, object parameter)
        {
            if (value == null) return null;

            return ((double) value).ToString();
        }
    }
}
