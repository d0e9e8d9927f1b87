/*
 * Extends integer validation to text with a decimal separator. The text is split on the separator,
 * the whole part is checked with the base ValidateNumberInput under the sign rule, the fraction is
 * checked without signs, and the two results are merged into one ValidationResult. Group
 * separators are expected to be removed already. Partial states such as a lone separator, or a
 * sign followed by the separator, are accepted so typing can continue.
 */
namespace Veltenex.Mobile.Core.Utils.FormatControllers;

public class DecimalInputValidator : IntegerInputValidator
{
    /// <summary>
    /// These are kept here as well because the base class fields are private.
    /// </summary>
    private readonly bool AllowSigns;
    private readonly int MaxWholeDigits;
    private readonly string DecimalSeparator;
    private readonly int MaxDecimalDigits;

    public DecimalInputValidator(
        bool allowSigns,
        int maxWholeDigits,
        string decimalSeparator,
        int maxDecimalDigits) : base(allowSigns, maxWholeDigits)
    {
        // A decimal-digit limit of zero or less and a null or empty separator are rejected; the
        // base constructor checks the whole-digit limit.
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(maxDecimalDigits);
        ArgumentException.ThrowIfNullOrEmpty(decimalSeparator);

        AllowSigns = allowSigns;
        MaxWholeDigits = maxWholeDigits;
        DecimalSeparator = decimalSeparator;
        MaxDecimalDigits = maxDecimalDigits;
    }

    public override ValidationResult Validate(string inputWithoutGroupSeparators)
    {
        if (string.IsNullOrWhiteSpace(inputWithoutGroupSeparators))
        {
            return ValidationResult.Empty;
        }

        // A lone separator, such as ".", is accepted as an entry that has no number yet.
        if (inputWithoutGroupSeparators.Equals(DecimalSeparator))
        {
            return ValidationResult.AllowInputNoNumber;
        }

        // Two or more separators, such as "1.2.3", give three or more parts and fall to the
        // Invalid default.
        var split = inputWithoutGroupSeparators.Split(DecimalSeparator);

        switch (split.Length)
        {
            case 1:
                return ValidateNumberInput(split[0], MaxWholeDigits, AllowSigns);
            case 2:
            {
                var wholes = split[0];
                var decimals = split[1];
                var wholesResult = ValidateNumberInput(wholes, MaxWholeDigits, AllowSigns);
                var decimalsResult = ValidateNumberInput(decimals, MaxDecimalDigits, false);

                // Both sides are blank when they hold only whitespace, such as " .", which is
                // still treated as a partial entry.
                if (wholesResult is ValidationResult.Empty && decimalsResult is ValidationResult.Empty)
                {
                    return ValidationResult.AllowInputNoNumber;
                }

                // A lone sign before the separator takes the fraction's result: "-.5" is Valid and
                // "-." stays AllowInputNoNumber. A fraction that is only "+" breaks out here and
                // ends as Invalid below.
                if (wholesResult is ValidationResult.AllowInputNoNumber)
                {
                    switch (decimalsResult)
                    {
                        case ValidationResult.AllowInputNoNumber:
                            break;
                        case ValidationResult.Invalid:
                            return ValidationResult.Invalid;
                        case ValidationResult.Empty:
                            return ValidationResult.AllowInputNoNumber;
                        case ValidationResult.AllowInputZero:
                            return ValidationResult.AllowInputZero;
                        case ValidationResult.Valid:
                            return ValidationResult.Valid;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // Example: "0.00" stays AllowInputZero.
                if (wholesResult is ValidationResult.AllowInputZero && decimalsResult is ValidationResult.AllowInputZero)
                {
                    return ValidationResult.AllowInputZero;
                }

                var wholesAreNumber = wholesResult is ValidationResult.AllowInputZero or ValidationResult.Valid;
                var decimalsAreNumber = decimalsResult is ValidationResult.AllowInputZero or ValidationResult.Valid;

                // Example: "12." returns the whole part's result.
                if (wholesAreNumber && decimalsResult is ValidationResult.Empty)
                {
                    return wholesResult;
                }

                // Example: ".5" returns the fraction's result.
                if (decimalsAreNumber && wholesResult is ValidationResult.Empty)
                {
                    return decimalsResult;
                }

                // Examples: "0.5" and "3.0" are Valid. An Invalid side, such as too many fraction
                // digits, reaches the final Invalid.
                if (wholesAreNumber && decimalsResult is ValidationResult.Valid
                    || decimalsAreNumber && wholesResult is ValidationResult.Valid)
                {
                    return ValidationResult.Valid;
                }

                return ValidationResult.Invalid;
            }
            default:
                return ValidationResult.Invalid;
        }
    }
}
