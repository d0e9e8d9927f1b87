/*
 * Settings for a biometric prompt: its texts, whether password fallback is allowed, and the
 * required authenticator strength.
 */
namespace Mobile.Core.Utilities.Biometric
{
    public class AuthenticationRequest
    {
        public bool AllowPasswordAuth { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string NegativeText { get; set; }
        public string Description { get; set; }
        public AuthenticatorStrength AuthStrength { get; set; }
    }
}
