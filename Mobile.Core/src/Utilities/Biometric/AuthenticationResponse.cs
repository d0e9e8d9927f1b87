/*
 * Outcome of a biometric authentication attempt: its status, the method used, and an error
 * message.
 */
namespace Mobile.Core.Utilities.Biometric
{
    public class AuthenticationResponse
    {
        public BiometricResponseStatus Status { get; set; }
        public AuthenticationType AuthenticationType { get; set; }
        public string ErrorMsg { get; set; }
    }
}
