/*
 * Carries telematics settings: an access token, an odometer value, a GPS processor host, a device
 * id, working hours, sampling intervals and idle-detection thresholds. The ISecureData pair stores
 * the settings as JSON. ToSecData serializes the whole object, including the nested settings
 * classes, and FromSecData parses such a string and copies the result onto this instance.
 */
using Mobile.Core.DL;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Mobile.Core.Utilities.Telematics
{
    public class TelematicsConfigurationResponse: ISecureData
    {
        public string Token { get; set; }

        public int VirtualOdometer { get; set; }

        public string GpsProcessorHost { get; set; }

        public string RemoteDeviceId { get; set; }

        public TrackingTimeObject TrackingTime { get; set; }

        public TrackingConfigurationObject TrackingConfiguration { get; set; }

        public IdleConfigurationObject IdleConfiguration { get; set; }

        /// <inheritdoc />
        public void FromSecData(string dataString)
        {
            // Deserializes into a temporary instance and copies its seven properties onto this
            // one. A property added to the class must also be copied here, or it will not survive
            // a load.
            var data = JsonConvert.DeserializeObject<TelematicsConfigurationResponse>(dataString);

            Token = data.Token;
            RemoteDeviceId = data.RemoteDeviceId;
            VirtualOdometer = data.VirtualOdometer;
            GpsProcessorHost = data.GpsProcessorHost;
            TrackingTime = data.TrackingTime;
            TrackingConfiguration = data.TrackingConfiguration;
            IdleConfiguration = data.IdleConfiguration;
        }

        /// <inheritdoc />
        public string ToSecData()
        {
            return JsonConvert.SerializeObject(this);
        }

        public class IdleConfigurationObject
        {
            public int MinIdleTimeSec { get; set; }

            public int DetectStopMaxSpeedKmh { get; set; }

            public int MinIdleSpeedKmh { get; set; }

            public int MaxRadiusMeters { get; set; }
        }

        public class TrackingConfigurationObject
        {
            public int MoveSampleIntervalSec { get; set; }

            public int IdleSampleIntervalSec { get; set; }

            public int CompassDegrees { get; set; }

            public int SquashingIntervalSec { get; set; }

        }

        public class TrackingTimeObject
        {
            public string WorkingTimeStart { get; set; }

            public string WorkingTimeStop { get; set; }
        }


    }
}
