using System;

namespace Mobile.Core
{
    /// <summary>
    /// The server could not be reached.
    /// </summary>
    public class NetworkException : RestException
    {
        public NetworkException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
