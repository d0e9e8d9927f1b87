namespace Veltenex.Mobile.Droid.Views.Abstract;

/// <summary>
/// Marks the card, check and cash pages of the new-payment screen.
/// </summary>
public interface IPaymentTypeBaseFragment
{
}
