using System;

namespace Mobile.Core.Utilities
{
    /// <summary>
    /// Event handler delegate for PositionError events.
    /// </summary>
    public class PositionErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the PositionErrorEventArgs class.
        /// </summary>
        /// <param name="error">Event error</param>
        public PositionErrorEventArgs(GeolocationError error)
        {
            // The error value is stored as given, without checking that it is defined in
            // GeolocationError.
            this.Error = error;
        }

        /// <summary>
        /// Gets a description of the error.
        /// </summary>
        public GeolocationError Error { get; private set; }
    }
}
