/*
 * Builds an HTTP message handler for Android. It creates an AndroidClientHandler, which can
 * optionally decompress gzip and deflate responses, and returns it as the inner handler of a
 * TimeoutHandler.
 */
using System.Net;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Xamarin.Android.Net;

namespace Mobile.Core.Common.Droid.Services
{
    public class AndroidHttpClientHandlerFactory : IHttpClientHandlerFactory
    {
        public TimeoutHandler GetHttpClientHandler(bool enableCompression)
        {
            var handler = new AndroidClientHandler();
            if (enableCompression)
                handler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            return new TimeoutHandler
            {
                InnerHandler = handler
            };
        }
    }
}
