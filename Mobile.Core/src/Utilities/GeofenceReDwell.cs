/*
 * Looks for a step of the current geofence where the device has settled again. If one is found, it
 * builds a fresh dwell status centred on the latest position, with exit as its next state;
 * otherwise it returns null. prevgfs.Steps must not be empty, since Min throws on an empty
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Mobile.Core.Utilities
{
    public static class GeofenceReDwell
    {
        public static GeofenceStatus Execute(
            GeofenceStatus prevgfs,
            LocationPosition lastValidPosition,
            List<Step> steps)
        {
            GeofenceStatus HaveReDwell = null;
            var ActualGeofenceRadius = prevgfs.GeofenceRadius;
            int totalServicedTime = 0;
            // Distance to the nearest step; the test below keeps only steps at this distance, so
            // usually one step matches and ties add several.
            var DistanceToClosestStep = prevgfs.Steps
                .Select(x => GeofenceUtils.DistanceBetween(lastValidPosition.Latitude, lastValidPosition.Longitude, x.Latitude, x.Longitude))
                .ToList()
                .Min();

            var newGeofenceRadius = GeofenceStatus.ReturnRadius(lastValidPosition.StopTime, GeofenceStatus.maxGeofenceRadiusTimeInReDwell);

            foreach (var step in prevgfs.Steps.ToArray())
            {
                var distance = GeofenceUtils.DistanceBetween(lastValidPosition.Latitude, lastValidPosition.Longitude,
                  step.Latitude, step.Longitude);

                if (step.ServiceTimeSec >= GeofenceStatus.minServiceTimeSec)
                {
                    if (lastValidPosition.StopTime != null)
                    {
                        // Requires a stop older than 10 s and a step that is inside the current
                        // radius, nearest, within the new radius and not yet given a status.
                        if ((DateTime.UtcNow - lastValidPosition.StopTime.Value).TotalSeconds > 10
                            && distance < ActualGeofenceRadius
                            && distance <= DistanceToClosestStep
                            && distance <= newGeofenceRadius
                            && !step.HaveStatus)
                        {
                            if (HaveReDwell == null)
                                HaveReDwell = new GeofenceStatus();

                            HaveReDwell.CurrentState = GeofenceValue.GEOFENCE_DWELL;
                            HaveReDwell.NextState = GeofenceValue.GEOFENCE_EXIT;
                            HaveReDwell.lp = lastValidPosition;
                            HaveReDwell.Steps.Add(step);
                            HaveReDwell.GeofenceTimeEnter = prevgfs.GeofenceTimeEnter;
                            // Service times add up across matched steps, e.g. tied steps of 300
                            // and 200 give 500; radius and locations come from the last match.
                            totalServicedTime += step.ServiceTimeSec;
                            HaveReDwell.TotalServiceTime = totalServicedTime;
                            HaveReDwell.GeofenceRadius = distance;
                            HaveReDwell.LocationEnter = lastValidPosition;
                            HaveReDwell.LocationDynamic = lastValidPosition;
                        }
                    }
                }
            }

            return HaveReDwell;
        }


    }
}
