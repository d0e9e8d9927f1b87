using System.Globalization;
using Android.Text;
using Android.Text.Method;
using Android.Widget;
using Mobile.Core.Common.Droid.Utility;

namespace Veltenex.Mobile.Droid.Utilities.FormatControllers;

/// <summary>
/// The decimal field controller in the app's culture; with allowSigns a minus sign may be typed
/// too, so the number can be negative.
/// </summary>
public class SmEditTextDecimalFormatController(EditText editText, int maxWholeDigits, int maxDecimalDigits, bool allowSigns, CultureInfo culture)
    : EditTextDecimalFormatController(editText, maxWholeDigits, maxDecimalDigits, culture)
{
    public new void Activate()
    {
        base.Activate();

        if (allowSigns)
        {
            var numberFormat = culture.NumberFormat;
            editText.InputType |= InputTypes.NumberFlagSigned;
            editText.KeyListener = DigitsKeyListener.GetInstance(
                "0123456789" + numberFormat.NegativeSign + numberFormat.NumberDecimalSeparator + numberFormat.CurrencyGroupSeparator);
        }
    }
}
