/*
 * Decides whether the latest position has left the geofence held in prevgfs. It first picks an
 * exit radius from the service time and how long the device has been inside. It then measures the
 * distance to the route step that follows the geofence's last step and to the dwell point. Each
 * geofence step is checked against these values, and steps that are gone from the route or have a
 * negative AutoTimeInSec are dropped. The first step that trips a test yields a new status in the
 * exit state; otherwise prevgfs is returned, with its Steps and LocationDynamic possibly changed
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mobile.Core.Utilities
{
    public static class GeofenceExit
    {
        public static GeofenceStatus Execute(
            GeofenceStatus prevgfs,
            LocationPosition lastValidPosition,
            List<Step> steps)
        {
            // Default exit radius, kept when none of the branches below applies or when they
            // throw.
            int newGeofenceRadius = GeofenceStatus.maxGeofenceRadiusTimeOutNormal;
            // Time already spent inside: entered 120 s ago with TotalServiceTime 600 gives 120,
            // which is under the one-third mark of 200 tested below.
            int SecondsInGeofence = (int)(DateTime.UtcNow.GetNowUtcSeconds() - prevgfs.GeofenceTimeEnter);

            GeofenceStatus HaveExit = null;

            try
            {
                if (prevgfs.TotalServiceTime < GeofenceStatus.minServiceTimeSec)
                {
                    // A geofence smaller than the minimum grows to the minimum plus the fix's
                    // accuracy, e.g. accuracy 15 gives minGeofenceRadius + 15.
                    if (prevgfs.GeofenceRadius < GeofenceStatus.minGeofenceRadius)
                        newGeofenceRadius = GeofenceStatus.minGeofenceRadius + lastValidPosition.Accuracy;
                    else
                        newGeofenceRadius = GeofenceStatus.maxGeofenceRadiusWithoutSerivceTime;
                }
                else
                {
                    // The radius is only adjusted in the first third of the service time; later
                    // the default applies.
                    if (SecondsInGeofence < prevgfs.TotalServiceTime / 3)
                    {
                        if (GeofenceUtils.DistanceBetween(lastValidPosition.Latitude, lastValidPosition.Longitude,
                                    prevgfs.LocationEnter.Latitude, prevgfs.LocationEnter.Longitude) < GeofenceStatus.maxGeofenceRadiusTimeOutPrime)
                        {
                            // Stopped near the entry point: the dwell point moves here and the
                            // radius stays at the default.
                            if (lastValidPosition.StopTime != null)
                            {
                                prevgfs.LocationDynamic = lastValidPosition;
                            }
                            else
                            {
                                if (lastValidPosition.StopTime == null)
                                {
                                    newGeofenceRadius = GeofenceStatus.maxGeofenceRadiusTimeOutPrime;
                                }
                            }
                        }
                        else
                        {
                            // Moving while already away from the entry point early on: use the
                            // prime radius.
                            if (lastValidPosition.StopTime == null)
                            {
                                newGeofenceRadius = GeofenceStatus.maxGeofenceRadiusTimeOutPrime;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }



            // 1000 stands for "not measured": with it, the step test below needs this step to be
            // more than 1000 plus accuracy away.
            double distanceToStep = 1000;
            double distanceToDwellPoint = 1000;

            try
            {
                // Route step right after the geofence's last step, or null when that is the
                // route's last; an empty Steps list makes Last throw, the catch absorbs it, and
                // both distances stay at 1000.
                Step prevStepBefore = steps.SkipWhile(s => !s.IsSameStep(prevgfs.Steps.Last())).Skip(1).FirstOrDefault();
                if (prevStepBefore != null)
                {
                    var distance = GeofenceUtils.DistanceBetween(lastValidPosition.Latitude, lastValidPosition.Longitude,
                        prevStepBefore.Latitude, prevStepBefore.Longitude);

                    // The next step only counts when it is already close and more than a third of
                    // the service time has passed.
                    if (distance < GeofenceStatus.minDistanceNearStep && SecondsInGeofence > prevgfs.TotalServiceTime / 3)
                    {
                        distanceToStep = distance;
                    }
                }

                distanceToDwellPoint = GeofenceUtils.DistanceBetween(lastValidPosition.Latitude, lastValidPosition.Longitude,
                    prevgfs.LocationDynamic.Latitude, prevgfs.LocationDynamic.Longitude);
            }
            catch (Exception) { }


            // Iterates a copy because steps are removed from prevgfs.Steps inside the loop.
            foreach (var step in prevgfs.Steps.ToArray())
            {
                Step stepRoute = steps.Where(stepRoute => stepRoute.IsSameStep(step)).FirstOrDefault();

                // Steps missing from the route or with a negative AutoTimeInSec are dropped from
                // the geofence and not tested.
                if (stepRoute == null || (stepRoute != null && stepRoute.AutoTimeInSec < 0))
                {
                    prevgfs.Steps.Remove(step);
                    continue;
                }

                var distance = GeofenceUtils.DistanceBetween(lastValidPosition.Latitude, lastValidPosition.Longitude,
                        step.Latitude, step.Longitude);

                double distanceWithAdjust = distance;
                // Past the minimum radius a closer dwell point wins: step 80 m away, dwell point
                // 30 m, minimum 50 gives 30, so a device that stopped elsewhere inside stays in.
                if (distance >= GeofenceStatus.minGeofenceRadius && distance > distanceToDwellPoint)
                {
                    distanceWithAdjust = distanceToDwellPoint;
                }
                else
                {
                    distanceWithAdjust = distance;
                }

                // Exit when beyond the radius, when the next route step is nearer than this one by
                // more than the accuracy (40 + 10 < 60), or when the only step already has a
                // status and speed is above 20.
                if (distanceWithAdjust > newGeofenceRadius
                        || distanceToStep + lastValidPosition.Accuracy < distance
                        || (prevgfs.Steps.Count == 1 && stepRoute.HaveStatus && lastValidPosition.Speed > 20)) // 20 km/h
                {
                    if (HaveExit == null)
                        HaveExit = new GeofenceStatus();

                    HaveExit.CurrentState = GeofenceValue.GEOFENCE_EXIT;
                    HaveExit.NextState = GeofenceValue.GEOFENCE_TERMINATE;
                    HaveExit.lp = lastValidPosition;
                    HaveExit.GeofenceTimeEnter = prevgfs.GeofenceTimeEnter;
                    HaveExit.GeofenceRadius = distanceWithAdjust;
                    // Copies the steps left at this point, including later ones not yet checked
                    // for removal, since the loop ends right after.
                    for (int i = 0; i < prevgfs.Steps.Count; i++)
                    {
                        HaveExit.Steps.Add(prevgfs.Steps[i]);
                    }
                }
                if (HaveExit != null)
                {
                    break;
                }
            }

            // Every step was dropped and none triggered an exit, so the geofence is marked for
            // GEOFENCE_NULL.
            if (prevgfs.Steps.Count == 0 && HaveExit == null)
            {
                prevgfs.NextState = GeofenceValue.GEOFENCE_NULL;
                return prevgfs;
            }


            if (HaveExit == null)
                return prevgfs;


            return HaveExit;
        }
    }
}
