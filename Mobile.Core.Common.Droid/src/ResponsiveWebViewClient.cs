/*
 * Runs the script string from WebViewUtility through LoadUrl each time a page finishes loading,
 * including after every navigation.
 */
using Android.Runtime;
using Android.Webkit;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid
{
    public class ResponsiveWebViewClient : WebViewClient
    {
        public ResponsiveWebViewClient()
        {
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);

            view.LoadUrl(WebViewUtility.GetResponsiveWebViewScript());
        }
    }
}
