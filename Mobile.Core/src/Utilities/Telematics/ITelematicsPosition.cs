/*
 * Describes one telematics position record. It holds an id, a timestamp, coordinates and integer
 * altitude, accuracy, heading and speed, plus nullable trip figures: distance traveled, travel
 * time and virtual odometer. TelematicsEventType lists the event kinds, but EventType itself is a
 * string.
 */
using System;
using SQLite;

namespace Mobile.Core.Utilities.Telematics
{
    public interface ITelematicsPosition
    {
        string EventType { get; set; }
        double? DistanceTraveled { get; set; }
        double? TravelTime { get; set; }
        double? VirtualOdometer { get; set; }
        Guid Id { get; set; }
        DateTime Timestamp { get; set; }
        DateTime? StopTime { get; set; }
        double Latitude { get; set; }
        double Longitude { get; set; }
        int Altitude { get; set; }
        int Accuracy { get; set; }
        int AltitudeAccuracy { get; set; }
        int Heading { get; set; }
        int Speed { get; set; }
        double Distance { get; set; }
        string TelematicsRemoteDeviceId { get; set; }
    }

    public enum TelematicsEventType
    {
        StopStart,
        StopEnd,
        LocationChanged
    }
}
