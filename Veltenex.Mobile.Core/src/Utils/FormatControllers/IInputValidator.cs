// Judges number text while it is typed.
namespace Veltenex.Mobile.Core.Utils.FormatControllers;

public interface IInputValidator
{
    ValidationResult Validate(string inputWithoutGroupSeparators);
}
