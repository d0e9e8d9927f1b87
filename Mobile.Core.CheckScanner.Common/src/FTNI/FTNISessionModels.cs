/*
 * Sign-in shapes for FTNI: the credentials, the parsed session and validation replies, and the
 * result StartSession returns, which carries either a token or an FTNIError.
 */
namespace Mobile.Core.CheckScanner.Common.FTNI
{
    public class FTNICredentials
    {
        /// <summary>
        /// CustomerId is not sent at sign-in; it becomes the payment's Field3.
        /// </summary>
        public string CustomerId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class FTNISessionResponse
    {
        public string EncryptedToken { get; set; }
        public string Message { get; set; }
        public int ErrorCode { get; set; }
    }

    public class FTNISessionValidationResponse
    {
        public bool IsActive { get; set; }
    }

    public class SessionResponse
    {
        public bool Success { get; set; }
        public string EncryptedToken { get; set; }
        public FTNIError FTNIError { get; set; }
    }
}
