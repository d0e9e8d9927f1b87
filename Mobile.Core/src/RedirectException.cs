using System;
using System.Net;

namespace Mobile.Core
{
    /// <summary>
    /// The server answered that the request belongs at another address, RedirectURL.
    /// </summary>
    public class RedirectException : RestException
    {
        public HttpStatusCode StatusCode { get; }
        public string RedirectURL { get; }

        public RedirectException(HttpStatusCode statusCode, string message, Exception innerException, string redirectUrl)
            : base(message, innerException)
        {
            StatusCode = statusCode;
            RedirectURL = redirectUrl;
        }
    }
}
