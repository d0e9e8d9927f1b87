/*
 * Tests for EditText number formatters. Each test attaches a controller (or the currency
 * extension) to a new field, types characters one at a time, and then checks the shown text and,
 * where there is one, the parsed number.
 */
using System.Globalization;
using Android.Widget;
using Mobile.Core.Common.Droid.Utility;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Xunit;

namespace Veltenex.Tests.DroidLib;

public class FormatControllerTests
{
    /// <summary>
    /// A fixed en-US culture makes the expected text use "," for grouping and "." for decimals on
    /// any machine.
    /// </summary>
    private static readonly CultureInfo Culture = CultureInfo.GetCultureInfo("en-US");

    private static EditText Type(string keys, System.Action<EditText> activate)
    {
        var editText = new EditText(Android.App.Application.Context);
        // The controller is activated before typing so that every appended key passes through it.
        activate(editText);
        foreach (var key in keys)
            editText.Append(key.ToString());
        return editText;
    }

    [Fact]
    public void Decimal_controller_groups_thousands_and_drops_digits_beyond_the_caps()
    {
        EditTextDecimalFormatController controller = null;
        // The caps are 5 whole and 2 fraction digits, so 6, 7 and the final 1 are dropped, leaving
        // 12345.89.
        var editText = Type("1234567.891", e => (controller = new EditTextDecimalFormatController(e, 5, 2, Culture)).Activate());

        Assert.Equal("12,345.89", editText.Text);
        Assert.Equal(12345.89m, controller.Number.Result);
    }

    [Fact]
    public void Decimal_controller_keeps_a_typed_decimal_separator_and_trailing_zero()
    {
        var editText = Type("1000.", e => new EditTextDecimalFormatController(e, 7, 2, Culture).Activate());
        Assert.Equal("1,000.", editText.Text);

        editText.Append("0");
        Assert.Equal("1,000.0", editText.Text);
    }

    [Fact]
    public void Decimal_controller_takes_the_decimal_comma_of_its_culture()
    {
        // In de-DE the comma is the decimal separator, so "12,5" stays as typed.
        var editText = Type("12,5", e => new EditTextDecimalFormatController(e, 5, 2, CultureInfo.GetCultureInfo("de-DE")).Activate());
        Assert.Equal("12,5", editText.Text);
    }

    [Fact]
    public void Currency_field_refuses_a_second_decimal_separator()
    {
        // The second "." is refused, but "2" and "5" are still accepted.
        var editText = Type("1.2.5", e => e.FormatAsCurrency(Culture));
        Assert.Equal("1.25", editText.Text);
    }

    [Fact]
    public void Int_controller_groups_thousands_caps_digits_and_clears_on_empty_text()
    {
        EditTextIntFormatController controller = null;
        var editText = Type("12345678", e => (controller = new EditTextIntFormatController(e, 7, Culture)).Activate());

        Assert.Equal("1,234,567", editText.Text);
        Assert.Equal(1234567, controller.Number.Result);

        // Emptying the field leaves no result rather than zero.
        editText.Text = string.Empty;
        Assert.False(controller.Number.HasResult);
    }
}
