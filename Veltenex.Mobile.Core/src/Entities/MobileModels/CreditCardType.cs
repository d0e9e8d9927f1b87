// Card network of a stored card. The Android layer names three of them differently; those names are aliases of the same values.
namespace Veltenex.Mobile.Core.Entities.MobileModels;

public enum CreditCardType
{
    Unknown,
    Visa,
    MC,
    Amex,
    Discover,
    Other,
    Undefined = Unknown,
    MasterCard = MC,
    AmericanExpress = Amex
}
