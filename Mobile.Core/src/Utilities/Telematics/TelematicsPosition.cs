using Mobile.Core.BL.Contracts;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Mobile.Core.Utilities.Telematics
{
    /// <summary>
    /// Represents a location event with telematics values.
    /// </summary>
    public class TelematicsPosition : LocationPosition, IBusinessEntity, ITelematicsPosition
    {
        public TelematicsPosition()
        {
        }

        /// <summary>
        /// Gets or sets the unique identifier for the telematics position.
        /// </summary>
        [PrimaryKey]
        public Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Gets or sets the distance traveled.
        /// </summary>
        public double? DistanceTraveled { get; set; }

        /// <summary>
        /// Gets or sets the travel time.
        /// </summary>
        public double? TravelTime { get; set; }

        /// <summary>
        /// Gets or sets the virtual odometer.
        /// </summary>
        public double? VirtualOdometer { get; set; }

        /// <summary>
        /// Gets or sets the event type
        /// </summary>
        public virtual string EventType { get; set; } = TelematicsEventType.LocationChanged.ToString();

        /// <summary>
        /// Gets or set the telematics remote device id
        /// </summary>
        public string TelematicsRemoteDeviceId { get; set; }

        /// <summary>
        /// Gets or set the telematics bearer token
        /// </summary>
        [JsonIgnore]
        public string TelematicsBearerToken { get; set; }
    }
}
