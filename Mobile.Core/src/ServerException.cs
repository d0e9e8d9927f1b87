using System;
using System.Net;

namespace Mobile.Core
{
    /// <summary>
    /// The server answered with an error status.
    /// </summary>
    public class ServerException : RestException
    {
        public HttpStatusCode StatusCode { get; }

        public ServerException(HttpStatusCode statusCode, string message, Exception innerException) : base(message, innerException)
            => StatusCode = statusCode;
    }
}
