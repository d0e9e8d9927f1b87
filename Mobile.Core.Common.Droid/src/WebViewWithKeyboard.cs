/*
 * A WebView that reports itself as a text editor, so Android will bring up the soft keyboard for
 * input fields in the web content.
 */
using Android.Content;
using Android.Runtime;
using Android.Webkit;
using Android.Util;


namespace Mobile.Core.Common.Droid
{
    public class WebViewWithKeyboard : WebView
    {
        public WebViewWithKeyboard(Context context) : base(context)
        {
        }

        public override bool OnCheckIsTextEditor()
        {
            return true;
        }
    }
}
