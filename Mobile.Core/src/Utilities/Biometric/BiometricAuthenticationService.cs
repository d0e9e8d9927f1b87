/*
 * Exposes one shared IBiometric, resolved from the TinyIoC container when the class initialises.
 * Default returns that instance, so it must be registered before first access.
 */
using TinyIoC;
using System;
using System.Threading;

namespace Mobile.Core.Utilities.Biometric
{
    public static class BiometricAuthenticationService
    {
        static IBiometric biometricService = TinyIoCContainer.Current.Resolve<IBiometric>();

        static readonly Lazy<IBiometric> defaultImpl =
            new Lazy<IBiometric>(() => biometricService, LazyThreadSafetyMode.PublicationOnly);

        public static IBiometric Default => defaultImpl.Value;

    }
}
