/*
 * Wraps the AndroidX biometric APIs behind IBiometric. ToAuthenticators turns the requested
 * strength and the device-credential flag into an authenticator bit mask, which is used both for
 * the hardware check and for the prompt. AuthenticateAsync shows a BiometricPrompt on the UI
 * thread, and the nested Callback completes the task from the prompt's results. The status methods
 * complete synchronously.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.OS;
using AndroidX.Biometric;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Utilities.Biometric;

namespace Mobile.Core.Common.Droid.Utility;

/// <summary>
/// Android implementation of IBiometric on AndroidX BiometricManager and BiometricPrompt.
/// </summary>
public class Biometric : IBiometric
{
    public bool IsPlatformSupported => (int)Build.VERSION.SdkInt >= 23;

    public Task<BiometricHwStatus> GetAuthenticationStatusAsync(AuthenticatorStrength authStrength = AuthenticatorStrength.Strong)
    {
        // Any other code maps to Failure, and device credential is not part of this check.
        return Task.FromResult(BiometricManager.From(Platform.AppContext).CanAuthenticate(ToAuthenticators(authStrength, false)) switch
        {
            BiometricManager.BiometricSuccess => BiometricHwStatus.Success,
            BiometricManager.BiometricErrorNoHardware => BiometricHwStatus.NoHardware,
            BiometricManager.BiometricErrorHwUnavailable => BiometricHwStatus.Unavailable,
            BiometricManager.BiometricErrorNoneEnrolled => BiometricHwStatus.NotEnrolled,
            BiometricManager.BiometricErrorUnsupported => BiometricHwStatus.Unsupported,
            _ => BiometricHwStatus.Failure
        });
    }

    /// <summary>
    /// Completes on success or on a final error (cancel included); a rejected finger leaves the
    /// prompt open for another try.
    /// </summary>
    public Task<AuthenticationResponse> AuthenticateAsync(AuthenticationRequest request, CancellationToken token)
    {
        var tcs = new TaskCompletionSource<AuthenticationResponse>();
        // Without a FragmentActivity no prompt can be hosted, so the task ends at once with
        // Failure.
        if (Platform.CurrentActivity is not FragmentActivity activity)
        {
            tcs.SetResult(new AuthenticationResponse { Status = BiometricResponseStatus.Failure });
            return tcs.Task;
        }

        // The prompt uses the same authenticator mask as the status check. AndroidX rejects a
        // negative button when device credential is allowed and needs one otherwise.
        var builder = new BiometricPrompt.PromptInfo.Builder()
            .SetTitle(request.Title)
            .SetSubtitle(request.Subtitle)
            .SetDescription(request.Description)
            .SetAllowedAuthenticators(ToAuthenticators(request.AuthStrength, request.AllowPasswordAuth));
        // The prompt has a negative button only when the device credential is not offered.
        if (!request.AllowPasswordAuth)
            builder.SetNegativeButtonText(request.NegativeText);

        activity.EnsureInvokeOnUIThread(() =>
        {
            // The main executor delivers the callbacks on the UI thread.
            var prompt = new BiometricPrompt(activity, ContextCompat.GetMainExecutor(activity), new Callback(tcs));
            // Cancelling the token closes the prompt, which reports a cancel error; that error
            // completes the task with Failure.
            token.Register(prompt.CancelAuthentication);
            prompt.Authenticate(builder.Build());
        });
        return tcs.Task;
    }

    public Task<List<BiometricType>> GetEnrolledBiometricTypesAsync()
    {
        var types = new List<BiometricType>();
        var context = Platform.AppContext;
        if (BiometricManager.From(context).CanAuthenticate(BiometricManager.Authenticators.BiometricWeak) == BiometricManager.BiometricSuccess)
        {
            // The types come from the device's hardware features once any weak biometric is
            // enrolled, not from which kind is enrolled.
            if (context.PackageManager.HasSystemFeature(PackageManager.FeatureFingerprint))
                types.Add(BiometricType.Fingerprint);
            if (context.PackageManager.HasSystemFeature(PackageManager.FeatureFace))
                types.Add(BiometricType.Face);
        }

        return Task.FromResult(types);
    }

    /// <summary>
    /// Example: Strong with password allowed gives BiometricStrong | DeviceCredential; Weak without
    /// it gives BiometricWeak alone.
    /// </summary>
    private static int ToAuthenticators(AuthenticatorStrength strength, bool allowDeviceCredential) =>
        (strength == AuthenticatorStrength.Strong ? BiometricManager.Authenticators.BiometricStrong : BiometricManager.Authenticators.BiometricWeak)
        | (allowDeviceCredential ? BiometricManager.Authenticators.DeviceCredential : 0);

    /// <summary>
    /// Only success and final errors are handled. OnAuthenticationFailed is left to the base class,
    /// so a rejected attempt keeps the task pending.
    /// </summary>
    private class Callback(TaskCompletionSource<AuthenticationResponse> tcs) : BiometricPrompt.AuthenticationCallback
    {
        public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
        {
            tcs.TrySetResult(new AuthenticationResponse
            {
                Status = BiometricResponseStatus.Success,
                AuthenticationType = result.AuthenticationType == BiometricPrompt.AuthenticationResultTypeDeviceCredential
                    ? AuthenticationType.DeviceCreds
                    : AuthenticationType.Biometric
            });
        }

        public override void OnAuthenticationError(int errorCode, Java.Lang.ICharSequence errString)
        {
            // The error code is not kept; only the message text reaches the response.
            tcs.TrySetResult(new AuthenticationResponse { Status = BiometricResponseStatus.Failure, ErrorMsg = errString?.ToString() });
        }
    }
}
