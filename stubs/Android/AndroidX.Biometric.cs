// Stand-in for AndroidX: AndroidX.Biometric, only the members the app calls. The stand-in device
// has no biometric hardware: CanAuthenticate says so and a prompt reports an error.
namespace AndroidX.Biometric;

using Context = global::Android.Content.Context;
using ICharSequence = global::Java.Lang.ICharSequence;
using Object = global::Java.Lang.Object;

/// <summary>
/// Settings passed to the prompt are kept nowhere.
/// </summary>
public class BiometricManager : Object
{
    public const int BiometricSuccess = 0, BiometricErrorHwUnavailable = 1, BiometricErrorNoneEnrolled = 11, BiometricErrorNoHardware = 12, BiometricErrorUnsupported = -2;
    public static BiometricManager From(Context context) => new();
    public virtual int CanAuthenticate(int authenticators) => BiometricErrorNoHardware;
    public static class Authenticators
    {
        public const int BiometricStrong = 15, BiometricWeak = 255, DeviceCredential = 32768;
    }
}
public class BiometricPrompt : Object
{
    public const int AuthenticationResultTypeDeviceCredential = 1, AuthenticationResultTypeBiometric = 2;
    public const int ErrorHwNotPresent = 12;
    readonly AuthenticationCallback callback;
    public BiometricPrompt(global::AndroidX.Fragment.App.FragmentActivity activity, global::Java.Util.Concurrent.IExecutor executor, AuthenticationCallback callback) { this.callback = callback; }
    /// <summary>
    /// Ignores the executor given to the constructor and posts the error on the main queue, while
    /// AndroidX delivers callbacks on that executor.
    /// </summary>
    public virtual void Authenticate(PromptInfo info) => global::Android.OS.MainQueue.Post(() => callback.OnAuthenticationError(ErrorHwNotPresent, new global::Java.Lang.String("No biometric hardware")));
    public virtual void CancelAuthentication() { }
    public abstract class AuthenticationCallback : Object
    {
        public virtual void OnAuthenticationError(int errorCode, ICharSequence errString) { }
        public virtual void OnAuthenticationFailed() { }
        public virtual void OnAuthenticationSucceeded(AuthenticationResult result) { }
    }
    public class AuthenticationResult : Object
    {
        public virtual int AuthenticationType { get; init; }
    }
    public class PromptInfo : Object
    {
        public class Builder : Object
        {
            public virtual Builder SetTitle(string title) => this;
            public virtual Builder SetSubtitle(string subtitle) => this;
            public virtual Builder SetDescription(string description) => this;
            public virtual Builder SetNegativeButtonText(string text) => this;
            public virtual Builder SetAllowedAuthenticators(int authenticators) => this;
            /// <summary>
            /// Never throws, unlike AndroidX, which rejects an empty title, or a missing negative
            /// button text when device credential is not allowed.
            /// </summary>
            public virtual PromptInfo Build() => new();
        }
    }
}
