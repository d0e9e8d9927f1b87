/*
 * Immutable bundle of a message, a button caption and the callback to run for retrying a purchase
 * order download.
 */
namespace Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;

public class RetryPurchaseOrdersDownloadAction
{
    public RetryPurchaseOrdersDownloadAction(string message, string buttonText, Action retryCallback)
    {
        Message = message;
        ButtonText = buttonText;
        RetryCallback = retryCallback;
    }

    public string Message { get; }
    public string ButtonText { get; }
    public Action RetryCallback { get; }
}
