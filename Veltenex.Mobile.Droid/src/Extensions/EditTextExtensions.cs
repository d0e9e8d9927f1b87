/*
 * Attaches input formatting to EditText fields. Decimal and integer formatting use controllers
 * built with the payment culture and activated at once. A dash-separated phone number format is
 * applied to the given text.
 */
using Android.Text;
using Android.Widget;
using Mobile.Core.Common.Droid.Utility;
using Veltenex.Mobile.Droid.Utilities.FormatControllers;
using System.Text.RegularExpressions;

namespace Veltenex.Mobile.Droid.Extensions;

public static class EditTextExtensions
{
    public static SmEditTextDecimalFormatController FormatAsDecimal(this EditText editText, int maxWholeDigits, int maxDecimalDigits = 5, bool allowSigns = false)
    {
        var formatController = new SmEditTextDecimalFormatController(editText, maxWholeDigits, maxDecimalDigits, allowSigns, Veltenex.Mobile.Core.Constants.PaymentCulture);
        formatController.Activate();

        return formatController;
    }

    public static EditTextIntFormatController FormatAsInt(this EditText editText, int maxDigits)
    {
        var formatController = new EditTextIntFormatController(editText, maxDigits, Veltenex.Mobile.Core.Constants.PaymentCulture);
        formatController.Activate();

        return formatController;
    }

    public static void FormatAsPhoneNumber(this EditText editText, string text)
    {
        const int firstSeparatorPosition = 3;
        const int lastSeparatorPosition = 7;
        const string separator = "-";

        var formattedNumber = PhoneNumberValueConverter(text, firstSeparatorPosition, lastSeparatorPosition, separator);
        editText.Text = formattedNumber;
        // Puts the cursor after the last character of the rewritten text, so typing continues at
        // the end.
        editText.SetSelection(formattedNumber.Length);
    }

    private static string PhoneNumberValueConverter(string text, int firstSeparatorPosition, int lastSeparatorPosition, string separator)
    {
        // Strips every non-digit first, so dashes added earlier and stray characters are removed
        // before the digits are regrouped.
        var plainValue = Regex.Replace(text, "\\D", string.Empty);
        var plainValueLength = plainValue.Length;

        if (plainValueLength <= firstSeparatorPosition)
        {
            return plainValue;
        }

        // Worked cases: "5551234567" gives "555-123-4567", "55512345" gives "555-123-45", "55512"
        // gives "555-12", and three digits or fewer come back unchanged; Substring(3, 3) always
        // has room because this branch has at least 8 digits.
        return plainValueLength > lastSeparatorPosition
            ? $"{plainValue[..firstSeparatorPosition]}{separator}{plainValue.Substring(firstSeparatorPosition, firstSeparatorPosition)}{separator}{plainValue[(lastSeparatorPosition - 1)..]}"
            : plainValue[..firstSeparatorPosition] + separator + plainValue[firstSeparatorPosition..];
    }
}
