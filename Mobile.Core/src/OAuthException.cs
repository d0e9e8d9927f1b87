using System;

namespace Mobile.Core
{
    /// <summary>
    /// The server answered 401: the session is no longer valid.
    /// </summary>
    public class OAuthException : RestException
    {
        public OAuthException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
