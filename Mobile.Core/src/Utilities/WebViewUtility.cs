/*
 * Exposes a fixed JavaScript snippet that appends a viewport meta tag to the document head, with
 * width set to the device width, initial scale 1.0 and user zoom allowed.
 */
namespace Mobile.Core.Utilities
{
    public static class WebViewUtility
    {
        private const string ResponsiveCSSScript = @"var meta = document.createElement('meta');meta.name = 'viewport';meta.content = 'width=device-width, initial-scale=1.0, user-scalable=yes';var head = document.getElementsByTagName('head')[0];head.appendChild(meta);";

        /// <summary>
        /// Gets a script for webview content
        /// </summary>
        /// <returns>Javascript</returns>
        public static string GetResponsiveWebViewScript()
        {
            return ResponsiveCSSScript;
        }        
    }
}
