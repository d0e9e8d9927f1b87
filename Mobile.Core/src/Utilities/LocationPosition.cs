using System;

namespace Mobile.Core.Utilities
{
    /// <summary>
    /// One location fix as the app keeps it: whole-number altitude, accuracy, heading and speed (km/h).
    /// </summary>
    public class LocationPosition
    {
        public DateTime Timestamp { get; set; }
        public DateTime? StopTime { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Altitude { get; set; }
        public int Accuracy { get; set; }
        public int AltitudeAccuracy { get; set; }
        public int Heading { get; set; }
        public int Speed { get; set; }
        public double Distance { get; set; }
        public bool IsGpsPosition { get; set; }

        /// <summary>
        /// Seconds since the fix was taken.
        /// </summary>
        public double Age => (DateTime.UtcNow - Timestamp).TotalSeconds;
    }
}
