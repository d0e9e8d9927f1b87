using System;

namespace Mobile.Core.Utilities
{
    /// <summary>
    /// A fix as the platform location service reports it (speed in m/s).
    /// </summary>
    public class GeoPosition
    {
        public DateTimeOffset Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Accuracy { get; set; }
        public double AltitudeAccuracy { get; set; }
        public double Heading { get; set; }
        public double Speed { get; set; }
        public bool IsGpsPosition { get; set; }
    }
}
