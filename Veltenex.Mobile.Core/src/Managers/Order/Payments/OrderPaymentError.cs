namespace Veltenex.Mobile.Core.Managers.Order.Payments;

/// <summary>
/// The manager reports None and the payment screen checks NoError: both name the same value.
/// </summary>
public enum OrderPaymentError
{
    None,
    NoError = None,
    NoInternetConnection,
    HasPendingUpdates
}
