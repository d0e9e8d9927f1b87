using System;

namespace Mobile.Core.Utilities
{
    /// <summary>
    /// An exception that occurs while retrieving the current location.
    /// </summary>
    public class GeolocationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the GeolocationException class.
        /// </summary>
        /// <param name="error">Error occured</param>
        public GeolocationException(GeolocationError error)
            : base("A geolocation error occured: " + error.ToString())
        {
            // Enum.IsDefined rejects values cast from an integer that name no member, after the
            // base message has already been built from them.
            if (!Enum.IsDefined(typeof(GeolocationError), error))
            {
                throw new ArgumentException("error is not a valid GelocationError member", "error");
            }

            this.Error = error;
        }

        /// <summary>
        /// Error occured
        /// </summary>
        /// <param name="error">Error that occured</param>
        /// <param name="innerException">Inner exception</param>
        public GeolocationException(GeolocationError error, Exception innerException)
            : base("A geolocation error occured: " + error.ToString(), innerException)
        {
            // Same check as the single-argument constructor; the inner exception is kept by the
            // base class.
            if (!Enum.IsDefined(typeof(GeolocationError), error))
            {
                throw new ArgumentException("error is not a valid GelocationError member", "error");
            }

            this.Error = error;
        }

        /// <summary>
        /// Gets the type of error that occured.
        /// </summary>
        public GeolocationError Error { get; private set; }
    }
}
