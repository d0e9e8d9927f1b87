/*
 * Sets up a WebView to show an animated GIF and builds the HTML page for it. The constructor turns
 * on JavaScript, automatic image loading and DOM storage. After the base handling, OnPageFinished
 * calls Invisible(false) on the view given to the constructor, not on its view argument.
 */
using System;
using System.IO;
using Android.Views;
using Android.Webkit;
using WebView = Android.Webkit.WebView;

namespace Mobile.Core.Common.Droid.Utility;

public class GifAnimationWebClient : ResponsiveWebViewClient
{
    private WebView WebView { get; }

    public GifAnimationWebClient(WebView webView)
    {
        WebView = webView;
        SetWebViewSettings();
    }

    public override void OnPageFinished(WebView view, string url)
    {
        base.OnPageFinished(view, url);

        WebView.Invisible(false);
    }

    private void SetWebViewSettings()
    {
        WebView.Settings.JavaScriptEnabled = true;
        WebView.Settings.LoadsImagesAutomatically = true;
        WebView.Settings.DomStorageEnabled = true;
    }

    /// <summary>
    /// Reads the stream from its current position to the end and embeds it as a base64 GIF data URI
    /// that fills the page. The HTML is returned for the caller to load, and the stream is not
    /// disposed here.
    /// </summary>
    public string LoadHtmlWithImageFromStream(Stream imageStream)
    {
        byte[] imageBytes;
        using (MemoryStream memoryStream = new MemoryStream())
        {
            imageStream.CopyTo(memoryStream);
            imageBytes = memoryStream.ToArray();
        }

        string base64Image = Convert.ToBase64String(imageBytes);
        string html = $@"
                <html>
                <body style='margin: 0; overflow: hidden;'>
                    <img src='data:image/gif;base64,{base64Image}' style='width: 100%; height: 100%;' />
                </body>
                </html>";

        return html;
    }
}
