namespace Veltenex.Mobile.Core.Utils.FormatControllers;

/// <summary>
/// Judges number text while it is typed.
/// </summary>
public interface IInputValidator
{
    ValidationResult Validate(string inputWithoutGroupSeparators);
}
