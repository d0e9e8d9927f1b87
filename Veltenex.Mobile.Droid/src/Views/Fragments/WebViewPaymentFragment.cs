/*
 * Shows a payment page in a web view fragment. The page URL comes from the view model's PaymentUrl
 * parameter, and the callback URL given to HandleMessageEvent is passed on to the view model's
 * response command.
 */
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Veltenex.Mobile.Core.ViewModels.Order.Payment;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments
{
    public class WebViewPaymentFragment : CreditCardBaseWebViewFragment<WebViewPaymentViewModel>
    {
        protected override int ResourceLayoutId => Resource.Layout.fragment_webview_payment;
        protected override string WebViewUrl => ViewModel.Param.PaymentUrl;

        protected override Task HandleMessageEvent(string callbackUrl)
        {
            // Returns the command's task, so the caller can await the view model's handling of the
            // callback URL.
            return ViewModel.HandleResponseCommand?.ExecuteAsync(callbackUrl);
        }
    }
}
