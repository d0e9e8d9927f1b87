/*
 * Turns a stream of GPS positions into tracking events and uploads them. ProcessAsync feeds each
 * position through ProcessPositionAsync, a state machine over TelematicsLastPositionProcessed that
 * detects stop starts, stop ends and short stops, queues sampled positions and adds travelled
 * distance to an in-memory virtual odometer. Queued positions are rows in the local
 * TelematicsPosition table; UploadTrackingAsync, run by the timer InitAsync starts, sends them in
 * time order through TelematicsProxy and deletes them. InitAsync must run before ProcessAsync,
 * since every check reads TelematicsConfiguration. LocationUpdatesStoppedAsync closes any open
 * stop, flushes the queue and clears the persisted state.
 */
using Mobile.Core.BL.Contracts;
using Mobile.Core.DL;
using Mobile.Core.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace Mobile.Core.Utilities.Telematics
{
    public class TelematicsProcessor
    {
        /// <summary>
        /// Static, so all instances share the timer created by the most recent InitAsync call.
        /// </summary>
        private static System.Timers.Timer UploadTimer;
        private ILogger Logger { get; set; }
        private DatabaseProxy DbProxy { get; set; }
        public TelematicsProxy TelematicsProxy { get; set; }
        public TelematicsConfigurationResponse TelematicsConfiguration { get; private set; }
        /// <summary>
        /// Serializes UploadTrackingAsync between timer ticks and the stop path, so the same queued
        /// rows are not read and sent by two runs at once.
        /// </summary>
        private readonly AsyncLock asyncLocker = new AsyncLock();
        /// <summary>
        /// Serializes LocationUpdatesStoppedAsync calls with each other.
        /// </summary>
        private readonly AsyncLock asyncLockerForStopTelematics = new AsyncLock();

        /// <summary>
        /// In kilometres: distances, compared against MaxRadiusMeters elsewhere, are divided by
        /// 1000 before being added.
        /// </summary>
        private double VirtualOdometer { get; set; }
        /// <summary>
        /// Null until the first ProcessAsync after start or after LocationUpdatesStoppedAsync, and
        /// that null is what triggers loading the odometer and the saved state.
        /// </summary>
        private TelematicsLastPositionProcessed LastPositionProcessed { get; set; }

        public TelematicsProcessor(ILogger logger, DatabaseProxy dbProxy, TelematicsProxy telematicsProxy)
        {
            Logger = logger;
            DbProxy = dbProxy;
            TelematicsProxy = telematicsProxy;
            TelematicsUtility.CreateTelematicsTables(DbProxy);
        }

        public async Task InitAsync(TelematicsConfigurationResponse telematicsConfiguration)
        {
            await Task.Yield();
            TelematicsConfiguration = telematicsConfiguration;

            // Only one trailing slash is removed, so the path TelematicsProxy appends starts with
            // a single separator.
            if (TelematicsConfiguration.GpsProcessorHost.EndsWith("/"))
                TelematicsConfiguration.GpsProcessorHost = TelematicsConfiguration.GpsProcessorHost.Substring(0, TelematicsConfiguration.GpsProcessorHost.Length - 1);

            // SquashingIntervalSec is in seconds and Interval in milliseconds, e.g. 30 becomes
            // 30000; AutoReset makes the timer fire repeatedly until stopped.
            UploadTimer = new System.Timers.Timer
            {
                Interval = TelematicsConfiguration.TrackingConfiguration.SquashingIntervalSec * 1000,
                AutoReset = true
            };

            UploadTimer.Elapsed += async (sender, e) => await UploadTimer_ElapsedAsync(sender, e);
            UploadTimer.Start();
        }

        /// <summary>
        /// Keeps the larger of the stored and configured odometer, e.g. stored 1520.3 and
        /// configured 1500 gives 1520.3, so the configured value cannot move it backwards; any
        /// database error falls back to the configured value.
        /// </summary>
        public async Task InitOdometer()
        {
            try
            {
                TelematicsVirtualOdometer telematicOdometer = (await DbProxy.AllAsync<TelematicsVirtualOdometer>()).FirstOrDefault();
                if (telematicOdometer != null && telematicOdometer.VirtualOdometer > TelematicsConfiguration.VirtualOdometer)
                {
                    VirtualOdometer = telematicOdometer.VirtualOdometer;
                    return;
                }

                VirtualOdometer = TelematicsConfiguration.VirtualOdometer;
            }
            catch (Exception ex)
            {
                VirtualOdometer = TelematicsConfiguration.VirtualOdometer;
                Logger.Error(ex);
            }
        }

        public async Task ProcessAsync(TelematicsPosition currentPosition)
        {
            if (currentPosition == null)
                return;

            // First position since start or stop: restore the odometer and the persisted state
            // before processing.
            if (LastPositionProcessed == null)
            {
                await InitOdometer();

                LastPositionProcessed = await DbProxy.FirstOrDefaultWithChildrenAsync<TelematicsLastPositionProcessed>();
                if (!LastPositionProcessed.IsNull())
                {
                    // WithinStopRadius counts a null distance as zero, so a missing distance is
                    // treated as inside the radius.
                    var lastDistance = currentPosition.Distance2Location(LastPositionProcessed.LastPosition);

                    // A saved position farther than MaxRadiusMeters counts as a gap: its distance
                    // goes into the odometer (2500 m adds 2.5), the current position is queued as
                    // StopEnd, and the state restarts from it with no stop in progress.
                    if (!WithinStopRadius(lastDistance))
                    {
                        Logger.Info($"[Telematics] The last saved position is not valid. Distance {lastDistance}");

                        VirtualOdometer += lastDistance.Value / 1000;
                        currentPosition.VirtualOdometer = Math.Round(VirtualOdometer, 2, MidpointRounding.AwayFromZero);
                        currentPosition.EventType = TelematicsEventType.StopEnd.ToString();
                        QueuePositionForUpload(currentPosition);

                        LastPositionProcessed.LastPosition = currentPosition;
                        LastPositionProcessed.LastTrackingSent = currentPosition;
                        LastPositionProcessed.LastPositionForTravelTime = currentPosition;
                        LastPositionProcessed.IsPositionStartSent = false;
                        LastPositionProcessed.StopStartPosition = null;
                        LastPositionProcessed.TotalDistanceTraveled = 0;
                    }
                    else
                    {
                        Logger.Info("[Telematics] The last saved position is valid");

                        // Close enough: the saved state carries on as if there had been no
                        // restart.
                        LastPositionProcessed = await ProcessPositionAsync(currentPosition, LastPositionProcessed);
                    }
                }
                else
                {
                    Logger.Info("[Telematics] No position saved, Sending a Stop End Event");

                    // With no saved state, the current position opens tracking as a StopEnd that
                    // carries the odometer from InitOdometer.
                    currentPosition.VirtualOdometer = Math.Round(VirtualOdometer, 2, MidpointRounding.AwayFromZero);
                    currentPosition.EventType = TelematicsEventType.StopEnd.ToString();
                    QueuePositionForUpload(currentPosition);

                    LastPositionProcessed = new TelematicsLastPositionProcessed
                    {
                        LastPosition = currentPosition,
                        LastTrackingSent = currentPosition,
                        LastPositionForTravelTime = currentPosition,
                        IsPositionStartSent = false,
                        StopStartPosition = null,
                        TotalDistanceTraveled = 0
                    };
                }
            }
            else
                LastPositionProcessed = await ProcessPositionAsync(currentPosition, LastPositionProcessed);

            // Save always LastPositionProcessed
            await DbProxy.SaveWithChildrenAsync(LastPositionProcessed);
        }

        /// <summary>
        /// No new ticks fire while the configuration and the tenant ID of queued messages are being
        /// replaced; the timer keeps the interval set in InitAsync.
        /// </summary>
        public async Task UpdateTelematicsConfigurationAsync(TelematicsConfigurationResponse telematicsConfiguration)
        {
            if (UploadTimer != null)
                UploadTimer.Stop();

            TelematicsConfiguration = telematicsConfiguration;
            await TelematicsProxy.UpdateQueuedMessageTenantIDAsync(telematicsConfiguration.Token);

            if (UploadTimer != null)
                UploadTimer.Start();
        }

        /// <summary>
        /// An open stop is finished by running the last position through ProcessPositionAsync with
        /// LocationUpdatesStopped set; its return value is not needed because the state object is
        /// updated in place.
        /// </summary>
        public async Task LocationUpdatesStoppedAsync()
        {
            using (await asyncLockerForStopTelematics.LockAsync())
            {
                Logger.Info("[Telematics] Telematics will stop");

                // Process the last position to upload the tracking with the last odometer
                if(LastPositionProcessed != null)
                    await ProcessPositionAsync(LastPositionProcessed.LastPosition, LastPositionProcessed, true);

                // Runs after the reprocessing, so events it just queued are included in this
                // upload.
                await UploadTrackingAsync();

                await DbProxy.DeleteAllAsync<TelematicsLastPositionProcessed>();

                // Null makes the next ProcessAsync reload the odometer and find no saved state, so
                // tracking restarts with a StopEnd.
                LastPositionProcessed = null;
            }
        }

        /// <summary>
        /// State machine over lastPositionProcessed, updated in place and returned.
        /// StopStartPosition null means moving; set with IsPositionStartSent false means a
        /// candidate stop not yet queued; set with IsPositionStartSent true means a StopStart has
        /// been queued. Events reach the upload queue only through QueuePositionForUpload.
        /// </summary>
        private async Task<TelematicsLastPositionProcessed> ProcessPositionAsync(TelematicsPosition currentPosition, TelematicsLastPositionProcessed lastPositionProcessed, bool LocationUpdatesStopped = false)
        {
            await Task.Yield();

            var lastDistance = currentPosition.Distance2Location(lastPositionProcessed.LastPosition);
            var isStarted = lastPositionProcessed.StopStartPosition != null;
            // True only while a stop candidate exists and the position is both under
            // MinIdleSpeedKmh and inside MaxRadiusMeters of the stop start.
            var totalIdleWithinStopRadius = isStarted && UnderIdleSpeed(currentPosition) && WithinStopRadius(currentPosition.Distance2Location(lastPositionProcessed.StopStartPosition));
            var isStopping = UnderStopSpeed(currentPosition);

            // Distance is not counted while idling near the stop start; otherwise 350 m, for
            // example, adds 350 to TotalDistanceTraveled and 0.35 to the odometer. A null distance
            // adds nothing.
            if (lastDistance.HasValue && !totalIdleWithinStopRadius)
            {
                lastPositionProcessed.TotalDistanceTraveled += lastDistance.Value;
                VirtualOdometer += (lastDistance.Value / 1000);
            }

            // Stamped on every position and rounded to two decimals, e.g. 1520.3456 becomes
            // 1520.35.
            currentPosition.VirtualOdometer = Math.Round(VirtualOdometer, 2, MidpointRounding.AwayFromZero);

            // First process to check Stop End
            if (isStarted)
            {
                // The position left idle: it is at or above MinIdleSpeedKmh, or outside the
                // radius.
                if (!totalIdleWithinStopRadius)
                {
                    // Idle is long enough
                    if (IdleLongEnough(currentPosition, lastPositionProcessed.StopStartPosition))
                    {
                        // The stop lasted long enough but no StopStart was queued yet, so it is
                        // queued now, before the stop end is decided.
                        if (!lastPositionProcessed.IsPositionStartSent)
                        {
                            // Add distance travelled and travel time before stopping
                            lastPositionProcessed.StopStartPosition.TravelTime = (lastPositionProcessed.LastPositionForTravelTime == null) ? 0 : lastPositionProcessed.StopStartPosition.Timestamp.GetSecondsFromDateTime(lastPositionProcessed.LastPositionForTravelTime.Timestamp) / 60;
                            // The stop start is queued with saveOdometer false: its odometer value
                            // was stamped when the stop was detected and is older than the current
                            // reading, which saving it would overwrite.
                            lastPositionProcessed.StopStartPosition.DistanceTraveled = lastPositionProcessed.TotalDistanceTraveled;

                            // Save the stop start position with the complete travel time and distance travelled
                            QueuePositionForUpload(lastPositionProcessed.StopStartPosition, false);

                            // Reset so that the next trip's distance counts from this stop.
                            lastPositionProcessed.TotalDistanceTraveled = 0;
                            lastPositionProcessed.IsPositionStartSent = true;
                            lastPositionProcessed.LastTrackingSent = currentPosition;
                        }

                        var currentDistanceFromStopStart = currentPosition.Distance2Location(lastPositionProcessed.StopStartPosition);
                        // StopEnd needs a speed above twice MinIdleSpeedKmh (over 10 when it is 5)
                        // or a position outside the radius; otherwise the counter rises, and once
                        // three such positions are counted the fourth ends the stop whatever its
                        // speed or distance.
                        if (IsConfirmedStopEnd(currentPosition, currentDistanceFromStopStart) || lastPositionProcessed.CountSpeedOverIdleForStopEnd > 2)
                        {
                            Logger.Info($"[Telematics] Stop End Event detected: Speed={currentPosition.Speed} / {TelematicsConfiguration.IdleConfiguration.MinIdleSpeedKmh} Distance={currentDistanceFromStopStart} / {TelematicsConfiguration.IdleConfiguration.MaxRadiusMeters} CountSpeedOver={lastPositionProcessed.CountSpeedOverIdleForStopEnd}");

                            currentPosition.EventType = TelematicsEventType.StopEnd.ToString();
                            QueuePositionForUpload(currentPosition);

                            // Travel time for the next stop is measured from this StopEnd.
                            lastPositionProcessed.LastPositionForTravelTime = currentPosition;
                            lastPositionProcessed.IsPositionStartSent = false;
                            lastPositionProcessed.StopStartPosition = null;
                            lastPositionProcessed.LastTrackingSent = currentPosition;
                            lastPositionProcessed.CountSpeedOverIdleForStopEnd = 0;
                        }
                        else
                        {
                            // Wait to see 3 positions over the idle speed before confirm the stop end
                            // Some position are wrong when the device is turned off and we don't want to send Stop start and stop end
                            lastPositionProcessed.CountSpeedOverIdleForStopEnd++;
                        }
                    }
                    // Idle not long enough
                    else
                    {
                        // Same confirmation rule as above, but the stop was shorter than
                        // MinIdleTimeSec, so no StopStart/StopEnd pair is sent.
                        var currentDistanceFromStopStart = currentPosition.Distance2Location(lastPositionProcessed.StopStartPosition);
                        if (IsConfirmedStopEnd(currentPosition, currentDistanceFromStopStart) || lastPositionProcessed.CountSpeedOverIdleForStopEnd > 2)
                        {
                            Logger.Info($"[Telematics] Stop Not Long Enough ({TelematicsConfiguration.IdleConfiguration.MinIdleTimeSec}): Speed={currentPosition.Speed} Distance={currentDistanceFromStopStart} CountSpeedOver={lastPositionProcessed.CountSpeedOverIdleForStopEnd}");

                            // Send current position as location change
                            lastPositionProcessed.StopStartPosition.EventType = TelematicsEventType.LocationChanged.ToString();
                            // The candidate stop start is relabelled LocationChanged and its
                            // travel fields are cleared; TotalDistanceTraveled is not reset, so
                            // the short stop's distance carries into the next trip.
                            lastPositionProcessed.StopStartPosition.DistanceTraveled = null;
                            lastPositionProcessed.StopStartPosition.TravelTime = null;
                            QueuePositionForUpload(lastPositionProcessed.StopStartPosition);

                            // Comparing against the relabelled stop start decides whether the
                            // current position is also worth sending.
                            lastPositionProcessed.LastTrackingSent = lastPositionProcessed.StopStartPosition;

                            //Queue position for Upload if the heading has changed or after the MoveSampleIntervalSec passed
                            if (HeadingChanged(currentPosition, lastPositionProcessed.LastTrackingSent) || ElapsedTimeValid(currentPosition, lastPositionProcessed.LastTrackingSent))
                            {
                                QueuePositionForUpload(currentPosition);
                                lastPositionProcessed.LastTrackingSent = currentPosition;
                            }

                            lastPositionProcessed.IsPositionStartSent = false;
                            lastPositionProcessed.StopStartPosition = null;
                            lastPositionProcessed.CountSpeedOverIdleForStopEnd = 0;
                        }
                        else
                        {
                            // Wait to see 3 positions over the idle speed before confirm the stop end
                            // Some position are wrong when the device is turned off and we don't want to send Stop start and stop end
                            lastPositionProcessed.CountSpeedOverIdleForStopEnd++;
                        }
                    }
                }
                else if (LocationUpdatesStopped)
                {
                    // Reached only on the stop path while idling inside the radius of an open
                    // stop; a position whose Age exceeds 60 gets the current UTC time, so the
                    // closing event does not carry the old timestamp.
                    if (currentPosition.Age > 60)
                        currentPosition.Timestamp = DateTime.UtcNow;

                    // Three outcomes: a StopStart already queued gets its StopEnd, a candidate
                    // idle long enough gets both events, and a shorter one becomes
                    // LocationChanged.
                    if (lastPositionProcessed.IsPositionStartSent)
                    {
                        Logger.Info("[Telematics] Stop End Event for Telematics Stop");
                        currentPosition.EventType = TelematicsEventType.StopEnd.ToString();
                        QueuePositionForUpload(currentPosition);

                        lastPositionProcessed.LastPositionForTravelTime = currentPosition;
                        lastPositionProcessed.IsPositionStartSent = false;
                        lastPositionProcessed.StopStartPosition = null;
                        lastPositionProcessed.LastTrackingSent = currentPosition;
                        lastPositionProcessed.CountSpeedOverIdleForStopEnd = 0;
                    }
                    else if(lastPositionProcessed.StopStartPosition != null && IdleLongEnough(currentPosition, lastPositionProcessed.StopStartPosition))
                    {
                        Logger.Info("[Telematics] Stop Start Event for Telematics Stop");
                        lastPositionProcessed.StopStartPosition.TravelTime = (lastPositionProcessed.LastPositionForTravelTime == null) ? 0 : lastPositionProcessed.StopStartPosition.Timestamp.GetSecondsFromDateTime(lastPositionProcessed.LastPositionForTravelTime.Timestamp) / 60;
                        lastPositionProcessed.StopStartPosition.DistanceTraveled = lastPositionProcessed.TotalDistanceTraveled;
                        QueuePositionForUpload(lastPositionProcessed.StopStartPosition, false);

                        lastPositionProcessed.TotalDistanceTraveled = 0;
                        lastPositionProcessed.IsPositionStartSent = true;
                        lastPositionProcessed.LastTrackingSent = currentPosition;

                        Logger.Info("[Telematics] Stop End Event for Telematics Stop");
                        currentPosition.EventType = TelematicsEventType.StopEnd.ToString();
                        QueuePositionForUpload(currentPosition);

                        lastPositionProcessed.LastPositionForTravelTime = currentPosition;
                        lastPositionProcessed.IsPositionStartSent = false;
                        lastPositionProcessed.StopStartPosition = null;
                        lastPositionProcessed.LastTrackingSent = currentPosition;
                        lastPositionProcessed.CountSpeedOverIdleForStopEnd = 0;

                        // Each upload batch stops after the first StopStart, so queuing a
                        // StopStart and a StopEnd together needs at least two uploads; this is
                        // one, and LocationUpdatesStoppedAsync makes another.
                        await UploadTrackingAsync();
                    }
                    else
                    {
                        Logger.Info("[Telematics] Send Location Changed for Telematics Stop");
                        currentPosition.EventType = TelematicsEventType.LocationChanged.ToString();
                        QueuePositionForUpload(currentPosition);

                        lastPositionProcessed.IsPositionStartSent = false;
                        lastPositionProcessed.StopStartPosition = null;
                        lastPositionProcessed.LastTrackingSent = currentPosition;
                    }
                }
                else if (!lastPositionProcessed.IsPositionStartSent && IdleLongEnough(currentPosition, lastPositionProcessed.StopStartPosition))
                {
                    // Still idle at the stop and MinIdleTimeSec has passed: the StopStart is
                    // queued now, with the same travel fields and saveOdometer rule as above; the
                    // StopEnd comes later.
                    lastPositionProcessed.StopStartPosition.TravelTime = (lastPositionProcessed.LastPositionForTravelTime == null) ? 0 : lastPositionProcessed.StopStartPosition.Timestamp.GetSecondsFromDateTime(lastPositionProcessed.LastPositionForTravelTime.Timestamp) / 60;
                    lastPositionProcessed.StopStartPosition.DistanceTraveled = lastPositionProcessed.TotalDistanceTraveled;
                    QueuePositionForUpload(lastPositionProcessed.StopStartPosition, false);

                    lastPositionProcessed.TotalDistanceTraveled = 0;
                    lastPositionProcessed.IsPositionStartSent = true;
                    lastPositionProcessed.LastTrackingSent = currentPosition;
                }
                else if(totalIdleWithinStopRadius)
                {
                    // An idle position inside the radius restarts the count toward a forced
                    // StopEnd.
                    lastPositionProcessed.CountSpeedOverIdleForStopEnd = 0;
                }
            }
            // Second process to check Stop Start
            else if (isStopping)
            {
                Logger.Info("[Telematics] Stop start Event detected");

                // The candidate is labelled StopStart but not queued; it is sent only once
                // IdleLongEnough holds, or relabelled LocationChanged if movement resumes first.
                currentPosition.EventType = TelematicsEventType.StopStart.ToString();
                lastPositionProcessed.StopStartPosition = currentPosition;

                lastPositionProcessed.CountSpeedOverIdleForStopEnd = 0;
            }
            // Third process to check if the heading has changed or after the MoveSampleIntervalSec passed
            else if (HeadingChanged(currentPosition, lastPositionProcessed.LastTrackingSent) || ElapsedTimeValid(currentPosition, lastPositionProcessed.LastTrackingSent))
            {
                QueuePositionForUpload(currentPosition);
                lastPositionProcessed.LastTrackingSent = currentPosition;
            }

            // Set on every path, so the next call measures distance from this position.
            lastPositionProcessed.LastPosition = currentPosition;
            return lastPositionProcessed;
        }

        /// <summary>
        /// True once at least the sample interval has passed since lastPosition; below
        /// MinIdleSpeedKmh the idle interval applies. With 60 s, a position 59 s later gives false
        /// and one 60 s later gives true.
        /// </summary>
        private bool ElapsedTimeValid(TelematicsPosition position, TelematicsPosition lastPosition)
        {
            var isElapsedTimeValid = true;

            int moveSampleInterval = TelematicsConfiguration.TrackingConfiguration.MoveSampleIntervalSec;
            if (UnderIdleSpeed(position))
                moveSampleInterval = TelematicsConfiguration.TrackingConfiguration.IdleSampleIntervalSec;

            if (lastPosition.Timestamp.AddSeconds(moveSampleInterval) > position.Timestamp)
                isElapsedTimeValid = false;

            return isElapsedTimeValid;
        }

        /// <summary>
        /// Strictly less than MaxRadiusMeters; null counts as 0.
        /// </summary>
        private bool WithinStopRadius(double? distance)
        {
            return (distance ?? 0) < TelematicsConfiguration.IdleConfiguration.MaxRadiusMeters;
        }

        private bool UnderStopSpeed(TelematicsPosition position)
        {
            return position.Speed < TelematicsConfiguration.IdleConfiguration.DetectStopMaxSpeedKmh;
        }

        private bool UnderIdleSpeed(TelematicsPosition position)
        {
            return position.Speed < TelematicsConfiguration.IdleConfiguration.MinIdleSpeedKmh;
        }

        /// <summary>
        /// Strictly later: with MinIdleTimeSec 120, a position 120 s after the stop start is not
        /// enough, and one 121 s after it is.
        /// </summary>
        private bool IdleLongEnough(TelematicsPosition position, TelematicsPosition lastPosition)
        {
            return lastPosition.Timestamp.AddSeconds(TelematicsConfiguration.IdleConfiguration.MinIdleTimeSec) < position.Timestamp;
        }

        /// <summary>
        /// Besides a turn larger than CompassDegrees, both positions must be faster than
        /// DetectStopMaxSpeedKmh.
        /// </summary>
        private bool HeadingChanged(TelematicsPosition position, TelematicsPosition lastPosition)
        {
            int stopStartMaxSpeed = TelematicsConfiguration.IdleConfiguration.DetectStopMaxSpeedKmh;
            return (GetHeadingDifference(lastPosition.Heading, position.Heading) > TelematicsConfiguration.TrackingConfiguration.CompassDegrees
                && position.Speed > stopStartMaxSpeed && lastPosition.Speed > stopStartMaxSpeed);
        }

        /// <summary>
        /// Smallest angle between two headings in 0–359: 350 and 10 give clockwise -340 and
        /// counterclockwise 20, so 20; 10 and 40 give 30; 0 and 180 tie and give 180.
        /// </summary>
        private int GetHeadingDifference(int headingOne, int headingTwo)
        {
            var clockwiseDifference = headingTwo - headingOne;
            var counterClockwiseDifference = (360 - Math.Abs(headingTwo - headingOne));

            int poll;
            if (Math.Abs(clockwiseDifference) < Math.Abs(counterClockwiseDifference))
                poll = clockwiseDifference;
            else
                poll = counterClockwiseDifference;

            return Math.Abs(poll);
        }

        private bool IsConfirmedStopEnd(TelematicsPosition position, double? distanceFromStopStart)
        {
            // With MinIdleSpeedKmh 5, a speed over 10 confirms; so does a distance at or beyond
            // the radius, while a null distance counts as inside.
            return (position.Speed > (TelematicsConfiguration.IdleConfiguration.MinIdleSpeedKmh * 2) || !WithinStopRadius(distanceFromStopStart));
        }

        /// <summary>
        /// Queuing is a synchronous save of the position, tagged with RemoteDeviceId, into the
        /// local table UploadTrackingAsync reads; with saveOdometer, the position's odometer is
        /// also saved under the one fixed Id that InitOdometer reads back.
        /// </summary>
        private void QueuePositionForUpload(TelematicsPosition position, bool saveOdometer = true)
        {
            position.TelematicsRemoteDeviceId = TelematicsConfiguration.RemoteDeviceId;
            DbProxy.Save(position);
            if (saveOdometer)
            {
                if (position.VirtualOdometer.HasValue)
                {
                    TelematicsVirtualOdometer virtualOdometer = new TelematicsVirtualOdometer() { Id = Guid.Empty, VirtualOdometer = position.VirtualOdometer.Value };
                    DbProxy.Save(virtualOdometer);
                }
            }
        }

        private Task UploadTimer_ElapsedAsync(object sender, ElapsedEventArgs e)
        {
            return UploadTrackingAsync();
        }

        private async Task UploadTrackingAsync()
        {
            using (await asyncLocker.LockAsync())
            {
                // Reads every queued position, sorts by Timestamp and keeps them up to and
                // including the first StopStart; e.g. location t1, StopStart t2, StopEnd t3 sends
                // t1 and t2 now and t3 on the next upload.
                var queuedPointsToSend = DbProxy.All<TelematicsPosition>();
                var pointsToSend = new List<TelematicsPosition>();

                // Make sure the lists are sorted in time order
                foreach (TelematicsPosition p in queuedPointsToSend.OrderBy(x => x.Timestamp))
                {
                    pointsToSend.Add(p);

                    if (string.Equals(p.EventType, TelematicsEventType.StopStart.ToString(), StringComparison.OrdinalIgnoreCase))
                        break;
                }

                if (pointsToSend.Any())
                {
                    // Rows are deleted only after InsertTrackingAsync returns, so if it throws
                    // they stay queued for the next tick.
                    await TelematicsProxy.InsertTrackingAsync(TelematicsConfiguration, pointsToSend);
                    await DbProxy.DeleteAllAsync(pointsToSend, false);
                }
            }
        }
    }
}
