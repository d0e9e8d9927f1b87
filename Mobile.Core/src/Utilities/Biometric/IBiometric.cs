/*
 * Declares the biometric authentication contract. A caller can query hardware status for a chosen
 * authenticator strength, list the enrolled biometric types, and run an authentication request
 * that takes a CancellationToken; the enums give the statuses, types and strengths these members
 * use.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities.Biometric
{
    public interface IBiometric
    {
        Task<BiometricHwStatus> GetAuthenticationStatusAsync(AuthenticatorStrength authStrength = AuthenticatorStrength.Strong);
        Task<AuthenticationResponse> AuthenticateAsync(AuthenticationRequest request, CancellationToken token);
        Task<List<BiometricType>> GetEnrolledBiometricTypesAsync();
        /// <summary>
        /// Unlike the queries above, IsPlatformSupported is a synchronous property.
        /// </summary>
        bool IsPlatformSupported { get; }
    }

    public enum BiometricResponseStatus
    {
        Failure,
        Success
    }

    public enum BiometricType
    {
        None,
        Fingerprint,
        Face
    }

    public enum AuthenticationType
    {
        Unknown,
        DeviceCreds,
        Biometric
    }

    public enum BiometricHwStatus
    {
        NoHardware,
        Unavailable,
        Unsupported,
        NotEnrolled,
        LockedOut,
        /// <summary>
        /// Success and Failure come after the hardware states, so the numeric order carries no
        /// severity.
        /// </summary>
        Success,
        Failure
    }

    public enum AuthenticatorStrength
    {
        Strong,
        Weak
    }
}
