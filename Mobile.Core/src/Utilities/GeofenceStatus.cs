using System;
using System.Collections.Generic;

namespace Mobile.Core.Utilities
{
    /// <summary>
    /// The state of the geofence around the current stop. Radii are in metres, times in seconds.
    /// </summary>
    public class GeofenceStatus
    {
        public static int minGeofenceRadius = 50;
        public static int maxGeofenceRadiusWithoutSerivceTime = 100;
        public static int maxGeofenceRadiusTimeOutNormal = 150;
        public static int maxGeofenceRadiusTimeOutPrime = 300;
        public static int maxGeofenceRadiusTimeInReDwell = 100;
        public static int minDistanceNearStep = 200;
        public static int minServiceTimeSec = 300;

        public GeofenceValue CurrentState { get; set; }
        public GeofenceValue NextState { get; set; }
        public double GeofenceRadius { get; set; }
        public long GeofenceTimeEnter { get; set; }
        public int TotalServiceTime { get; set; }
        public LocationPosition LocationEnter { get; set; }
        public LocationPosition LocationDynamic { get; set; }
        public LocationPosition lp { get; set; }
        public List<Step> Steps { get; set; } = new List<Step>();

        /// <summary>
        /// A stopped worker gets the given radius; a moving one only the smallest.
        /// </summary>
        public static int ReturnRadius(DateTime? stopTime, int maxRadius) => stopTime == null ? minGeofenceRadius : maxRadius;
    }
}
