using System;

namespace Mobile.Core
{
    /// <summary>
    /// A request that failed; the cause (e.g. a TimeoutException) is the inner exception.
    /// </summary>
    public class RestException : Exception
    {
        public RestException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
