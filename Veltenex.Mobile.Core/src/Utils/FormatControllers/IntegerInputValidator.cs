/*
 * Sorts partly typed integer text into ValidationResult states: empty, a lone sign still waiting
 * for digits, all zeroes, a valid number, or invalid. ValidateNumberInput is the shared routine,
 * and the decimal subclass also calls it for each side of the separator. ValidateNumber strips a
 * leading sign by recursion, then checks length and digits.
 */
namespace Veltenex.Mobile.Core.Utils.FormatControllers;

public class IntegerInputValidator : IInputValidator
{
    private readonly bool AllowSigns;
    private readonly int MaxWholeDigits;

    public IntegerInputValidator(bool allowSigns, int maxWholeDigits)
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(maxWholeDigits);

        AllowSigns = allowSigns;
        MaxWholeDigits = maxWholeDigits;
    }

    public virtual ValidationResult Validate(string inputWithoutGroupSeparators)
    {
        return ValidateNumberInput(inputWithoutGroupSeparators, MaxWholeDigits, AllowSigns);
    }

    protected static ValidationResult ValidateNumberInput(string input, int allowedLength, bool allowSigns)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return ValidationResult.Empty;
        }

        if (allowSigns && input.Length == 1 && CharIsAnySign(input[0]))
        {
            return ValidationResult.AllowInputNoNumber;
        }

        // Even with signs off, a lone '+' is accepted as a partial entry; a lone '-' becomes
        // Invalid.
        if (input.Length == 1 && CharIsPlusSign(input[0]))
        {
            return ValidationResult.AllowInputNoNumber;
        }

        if (ValidateNumber(input, allowedLength, allowSigns))
        {
            // Only the digits are checked here, so "-0" and "+00" count as zero.
            return HasOnlyZeroes(input)
                ? ValidationResult.AllowInputZero
                : ValidationResult.Valid;
        }

        return ValidationResult.Invalid;
    }

    private static bool ValidateNumber(
        ReadOnlySpan<char> input,
        int allowedLength,
        bool allowSigns)
    {
        if (input.Length == 0)
        {
            return true;
        }

        if (allowSigns && input.Length == 2 && CharIsAnySign(input[0]) && input[1] == '0')
        {
            return true;
        }

        // Recursion continues with allowSigns false, so a later '-' fails the digit check, while
        // leading '+' characters are still stripped.
        if (allowSigns)
        {
            if (CharIsAnySign(input[0]))
            {
                return ValidateNumber(input[1..], allowedLength, false);
            }

            return ValidateNumber(input, allowedLength, false);
        }

        if (CharIsPlusSign(input[0]))
        {
            return ValidateNumber(input[1..], allowedLength, false);
        }

        // A stripped sign does not count toward allowedLength; for example, max 3 accepts "-123".
        return input.Length <= allowedLength && AllCharsAreDigits(input);
    }

    private static bool HasOnlyZeroes(string s)
    {
        // Non-digits are skipped, so this is true for signed zeroes. It runs only after the digits
        // have passed validation.
        return s.All(c => !char.IsDigit(c) || c == '0');
    }

    /// <summary>
    /// This is public because FormatHelper uses it to spot a sign before the separator.
    /// </summary>
    public static bool CharIsAnySign(char t) => t is '+' or '-';
    private static bool CharIsPlusSign(char t) => t is '+';

    private static bool AllCharsAreDigits(ReadOnlySpan<char> input)
    {
        foreach (char c in input)
        {
            if (!char.IsDigit(c))
            {
                return false;
            }
        }

        return true;
    }
}
