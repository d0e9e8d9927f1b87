using System.Web;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Droid.Views.Abstract;

/// <summary>
/// Hosts the payment gateway's page in a web view. When the gateway lands on its callback URL
/// (the one carrying the TransactionStatus), the callback goes to HandleMessageEvent as the
/// page's message, {"CallbackUrl": url}.
/// </summary>
public abstract class CreditCardBaseWebViewFragment<TViewModel> : SMBaseNoToolbarClosableFragment<TViewModel>
    where TViewModel : class, INavigationViewModel
{
    protected abstract string WebViewUrl { get; }

    protected abstract Task HandleMessageEvent(string callbackUrl);

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var webView = (WebView)view;
        webView.Settings.JavaScriptEnabled = true;
        webView.Settings.DomStorageEnabled = true;
        webView.SetWebViewClient(new CallbackWebViewClient(this));
        webView.LoadUrl(WebViewUrl);
    }

    private class CallbackWebViewClient(CreditCardBaseWebViewFragment<TViewModel> fragment) : WebViewClient
    {
        private bool handled;

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);

            if (handled || HttpUtility.ParseQueryString(new Uri(url).Query)["TransactionStatus"] == null)
            {
                return;
            }

            handled = true;
            fragment.HandleMessageEvent(JsonConvert.SerializeObject(new { CallbackUrl = url }));
        }
    }
}
