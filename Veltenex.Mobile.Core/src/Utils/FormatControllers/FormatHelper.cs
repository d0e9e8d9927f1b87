/*
 * Builds .NET custom numeric format strings for showing a number as it is being typed, choosing
 * the pattern from the raw text. The main pattern forces one integer digit and allows up to
 * MaxDecimalDigits fraction digits. A variant without the forced zero is used when the text starts
 * with the separator or with a sign and the separator. When the text ends in '0' after a
 * separator, a pattern that forces that many fraction places is built and cached. Every pattern
 * has a positive and a negative section.
 */
namespace Veltenex.Mobile.Core.Utils.FormatControllers;

public class FormatHelper
{
    private const string FormatPattern = "#,0.";
    private const string FormatPatternWithoutZero = "#,#.";
    private readonly int MaxDecimalDigits;
    private readonly string MainFormatWithoutZero;

    /// <summary>
    /// This is static and shared by all instances, keyed by maximum digits, places to display and
    /// pattern choice.
    /// </summary>
    private static Dictionary<(int, int, bool), string> Cache = new();

    public FormatHelper(int maxDecimalDigits)
    {
        MaxDecimalDigits = maxDecimalDigits;
        MainFormat = GetFormatStringByPattern(FormatPattern, maxDecimalDigits);
        MainFormatWithoutZero = GetFormatStringByPattern(FormatPatternWithoutZero, maxDecimalDigits);
    }

    public string MainFormat { get; }

    public string GetFormat(string text, string decimalSeparator)
    {
        var decimalSeparatorIndex = text
            .IndexOf(decimalSeparator, StringComparison.Ordinal);

        if (decimalSeparatorIndex == -1)
        {
            return MainFormat;
        }

        // The forced leading zero is dropped when the separator comes first or follows a single
        // sign, as in ".5" or "-.5".
        var useMainFormat = !(decimalSeparatorIndex == 0
            || decimalSeparatorIndex == 1 && IntegerInputValidator.CharIsAnySign(text[0]));

        if (text.EndsWith('0'))
        {
            // Example: "1.50" has its separator at index 1, giving 4 - 1 - 1 = 2 places to keep.
            var decimalPlacesToDisplay = text.Length - 1 - decimalSeparatorIndex;
            return GetTrailingZeroFormat(MaxDecimalDigits, decimalPlacesToDisplay, useMainFormat);
        }

        return useMainFormat
            ? MainFormat
            : MainFormatWithoutZero;
    }

    private static string GetTrailingZeroFormat(int maxDecimalDigits, int decimalPlacesToDisplay, bool useMainFormat)
    {
        var key = (maxDecimalDigits, decimalPlacesToDisplay, useMainFormat);

        if (Cache.TryGetValue(key, out var format))
        {
            return format;
        }

        // decimalPlacesToDisplay must be from 1 to maxDecimalDigits, or the array write throws.
        // Example: max 3 and 2 places give "#0#", so the result is "#,0.#0#;-#,0.#0#".
        var decimalZeroPlaceholders = new char[maxDecimalDigits];
        Array.Fill(decimalZeroPlaceholders, '#');
        decimalZeroPlaceholders[decimalPlacesToDisplay - 1] = '0';

        var basePattern = useMainFormat
            ? FormatPattern
            : FormatPatternWithoutZero;

        var pattern = basePattern + new string(decimalZeroPlaceholders);
        var value = @$"{pattern};-{pattern}";

        Cache.Add(key, value);

        return value;
    }

    private static string GetFormatStringByPattern(string pattern, int maxDecimalDigits)
    {
        // Example: max 2 with "#,0." gives "#,0.##;-#,0.##".
        var numberPlaceholders = new string('#', maxDecimalDigits);
        var basePattern = pattern + numberPlaceholders;
        return @$"{basePattern};-{basePattern}";
    }
}
