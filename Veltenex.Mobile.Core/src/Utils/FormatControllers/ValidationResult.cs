// Empty: nothing typed. AllowInputNoNumber: may be kept but is no number yet (a lone sign or separator). AllowInputZero: a number equal to zero. Valid: a non-zero number. Invalid: reject.
namespace Veltenex.Mobile.Core.Utils.FormatControllers;

public enum ValidationResult
{
    Empty,
    Invalid,
    AllowInputNoNumber,
    AllowInputZero,
    Valid
}
