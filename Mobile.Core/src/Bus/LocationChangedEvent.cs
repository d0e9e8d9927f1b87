/*
 * A bus message carrying a position fix as four plain doubles beside the sender.
 */
namespace Mobile.Core.Bus
{
    public class LocationChangedEvent : TinyMessageBase
    {
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public double Altitude { get; set; }
        public double Speed { get; set; }

        /// <summary>
        /// Parameters come as latitude, longitude, speed, altitude, which is not the property
        /// order, so callers must pass latitude first.
        /// </summary>
        public LocationChangedEvent(object sender, double latitude, double longitude, double speed, double altitude)
            : base(sender)
        {
            Longitude = longitude;
            Latitude = latitude;
            Speed = speed;
            Altitude = altitude;
        }
    }
}
