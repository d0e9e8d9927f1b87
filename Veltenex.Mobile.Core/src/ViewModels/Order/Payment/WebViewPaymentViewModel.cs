/*
 * Handles the message posted back from the card payment web view. The manager parses the message
 * into a payment response. An approved response is recorded as a credit card payment for the
 * order, using the card input from the navigation parameter. The page then closes, whatever the
 * status.
 */
using Veltenex.Mobile.Core.Entities.PaymentApi;
using Veltenex.Mobile.Core.Managers.Order.Payments;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation.Parameters;
using Veltenex.Mobile.Core.Resources;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using System.Web;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Payment;

public class WebViewPaymentViewModel : SMBasePageViewModel, IPageParameter<PaymentCreditCardParameter>
{
    [Inject]
    public ILogger Logger { get; set; }

    [Inject]
    public IToast Toast { get; set; }

    [Inject]
    public IOrderPaymentsManager OrderPaymentsManager { get; set; }

    public PaymentCreditCardParameter Param { get; set; }

    public IAsyncRelayCommand<string> HandleResponseCommand { get; }

    public WebViewPaymentViewModel()
    {
        HandleResponseCommand = new AsyncRelayCommand<string>(HandleMessageEvent);
    }

    private async Task HandleMessageEvent(string eventData)
    {
        try
        {
            PaymentResponse transactionResult = OrderPaymentsManager.ParseResponse(eventData);

            Logger.Info($"[HandleMessageEvent] Transaction result is {transactionResult?.TransactionStatus}");

            // Any status other than Approved records nothing and just closes the page; the
            // comparison is exact and case-sensitive.
            if (transactionResult.TransactionStatus == "Approved")
            {
                // The page closes only after recording finishes; if recording throws, the catch
                // below handles it.
                await OrderPaymentsManager.MakeCreditCardPaymentAsync(transactionResult, Param.PaymentCreditCardInput, Param.OrderId);
            }

            GoBack();

        }
        catch (Exception ex)
        {
            // Any failure, including parsing or recording, is logged and shown, and the page still
            // closes.
            Logger.Error(ex);
            Toast.ShowToast(AppStrings.SomethingWrong);
            GoBack();
        }
    }
}
