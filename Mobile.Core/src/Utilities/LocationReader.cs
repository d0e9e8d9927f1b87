/*
 * Wraps an IGeoLocation source. Raw fixes become LocationPosition values with speed in km/h,
 * distance from the last accurate fix and a stop time, and are then pushed to every subscribed
 * observer. Subscribing starts the listener and removing the last observer stops it. A shared
 * one-minute timer restarts the listener or drops all observers, depending on device status and on
 * how long fixes have been missing. Stop tracking lives in LastPosition and BoundLack, ordering in
 * LatestPosition and CountDiscardedPositions. Public methods lock on the instance, while the
 * geolocator's handlers run without the lock.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;

namespace Mobile.Core.Utilities
{
    public class LocationReader : ILocationSubject
    {
        /// <summary>
        /// Fixes must be GPS and have accuracy below this value to update stop tracking; the value
        /// is only set here.
        /// </summary>
        public int MinAccuracy { get; private set; } = 25;

        /// <summary>
        /// Speed in km/h below which an accurate fix counts as stopped.
        /// </summary>
        public int SpeedDetectStopThreshold { get; set; } = 5;

        /// <summary>
        /// Fixes between the stop and walk thresholds keep an existing stop time for a limited
        /// number of fixes.
        /// </summary>
        public int SpeedWalkThreshold { get; set; } = 10;
        public bool GeoLocationIsEnable { get; private set; }
        public bool ListeningIsEnable { get; private set; }

        /// <summary>
        /// Last accurate GPS fix; source of distances and carried stop times, left untouched by
        /// poor fixes.
        /// </summary>
        private LocationPosition LastPosition = null;
        /// <summary>
        /// Last fix dispatched, accurate or not; used for ordering and by GetCurrentLocation.
        /// </summary>
        private LocationPosition LatestPosition { get; set; }
        private DateTime LastPositionUpdate { get; set; } = DateTime.MinValue;
        /// <summary>
        /// Set when listening starts; the timer uses it to wait before shutting down or forcing a
        /// restart.
        /// </summary>
        private DateTime LastTimeGpsOpen { get; set; } = DateTime.MinValue;

        private readonly List<ILocationObserver> Observers = new List<ILocationObserver>();

        /// <summary>
        /// Consecutive fixes dropped for not being newer than LatestPosition.
        /// </summary>
        private int CountDiscardedPositions = 0;

        private IGeoLocation Geolocator;
        /// <summary>
        /// Static, so all instances share one timer: the first StartLocation creates it and any
        /// StopLocation disposes it.
        /// </summary>
        private static Timer CheckTimer;
        private ILogger Logger { get; set; }

        /// <summary>
        /// Walking-speed fixes that kept a stop time since the last stopped fix; starting at 5
        /// blocks that carry-over until a first stop.
        /// </summary>
        int BoundLack = 5;
        private IPermissionUtility PermissionUtility;

        public LocationReader(
              ILogger logger
            , IGeoLocation geoLocation
            , IPermissionUtility permissionUtility)
        {
            Logger = logger;
            Geolocator = geoLocation;
            PermissionUtility = permissionUtility;
            InitLocation();
        }

        /// <summary>
        /// Attaches the handlers and runs from the constructor; a second call would attach them
        /// again, so each fix would be handled twice.
        /// </summary>
        internal void InitLocation()
        {
            lock (this)
            {
                Geolocator.DesiredAccuracy = 20;
                Geolocator.PositionError += OnListeningError;
                Geolocator.PositionChanged += OnPositionChanged;
            }
        }

        public void SetDesiredAccuracy(int desiredAccuracy)
        {
            Geolocator.DesiredAccuracy = desiredAccuracy;
        }

        public void SetSpeedDetectStopThreshold(int desiredSpeed)
        {
            SpeedDetectStopThreshold = desiredSpeed;
        }

        public void SetSpeedWalkThreshold(int desiredSpeed)
        {
            SpeedWalkThreshold = desiredSpeed;
        }
        public void SetBestAccuracyForSpotLocation(bool bestAccuracy)
        {
            Geolocator.UseBestAccuracyForSpotLocation = bestAccuracy;
        }
        public async Task<System.Collections.Generic.IEnumerable<Address>> GetAddressesForCurrentPositionAsync(int timeOutSeconds = 2)
        {
            // Fallback list holding one default Address, returned when geolocation is off or the
            // lookup throws.
            var defaultReturn = await Task.FromResult(new List<Address>() { new Address() });
            if (!Geolocator.IsGeolocationEnabled)
            {
                return defaultReturn;
            }

            try
            {
                var p = await Geolocator.GetPositionAsync(TimeSpan.FromSeconds(timeOutSeconds));
                return await Geolocator.GetAddressesForPositionAsync(p);
            }
            catch (Exception)
            {
            }

            return defaultReturn;
        }

        public async Task<LocationPosition> GetCurrentLocation(bool forceGetLocation = false, int timeout = -1)
        {
            try
            {
                // && binds before ||, so the cached fix is returned when the listener is live, or
                // otherwise when its Age is below 30.
                if (LatestPosition != null && (Geolocator.IsGeolocationEnabled && Geolocator.IsListening || LatestPosition.Age < 30))
                {
                    return LatestPosition;
                }

                // Without forceGetLocation no device query is made and the result is null.
                if (forceGetLocation && Geolocator.IsGeolocationEnabled)
                {
                    var position = await Geolocator.GetPositionAsync(TimeSpan.FromSeconds(timeout));

                    if (position != null)
                    {
                        // Built like in OnPositionChanged but without stop time or distance, and
                        // not stored as the latest position.
                        var ret = new LocationPosition
                        {
                            Accuracy = Convert.ToInt32(position.Accuracy),
                            Altitude = Convert.ToInt32(position.Altitude),
                            AltitudeAccuracy = Convert.ToInt32(position.AltitudeAccuracy),
                            Heading = Convert.ToInt32(position.Heading),
                            Latitude = position.Latitude,
                            Longitude = position.Longitude,
                            Speed = Convert.ToInt32(position.Speed * 3.6), // Multiply by 3.6 to get km/h
                            Timestamp = position.Timestamp.UtcDateTime,
                            IsGpsPosition = position.IsGpsPosition
                        };

                        return ret;
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                // Failures are logged and reported as null.
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Does nothing unless the listener is idle. Missing permission is only logged, yet status
        /// is still refreshed and the timer still created.
        /// </summary>
        public void StartLocation()
        {
            lock (this)
            {
                if (Geolocator != null)
                {
                    if (!Geolocator.IsListening)
                    {
                        if (PermissionUtility.IsDeterminatedLocationPermission(true))
                        {
                            try
                            {
                                Logger.Info("Starting Location Listener");
                                LastTimeGpsOpen = DateTime.UtcNow;                                
                                Geolocator.StartListening(0, 0);
                            }
                            catch (Exception e)
                            {
                                Logger.Error(e);
                            }
                        }
                        else
                        {
                            Logger.Info("Location Permission is not determinated");
                        }

                        SetGeoLocationStatus();

                        if (CheckTimer == null)
                        {
                            // Fires every 60000 ms on a timer thread.
                            CheckTimer = new Timer(60000);
                            CheckTimer.Elapsed += CheckGeoLocationStatus;
                            CheckTimer.Start();
                        }
                        return;
                    }
                    else
                    {
                        Logger.Info("Location Listener is already listening");
                    }
                }
            }
        }


        /// <summary>
        /// Stops listening if active, and in every case refreshes status and disposes the shared
        /// timer.
        /// </summary>
        public void StopLocation()
        {
            lock (this)
            {
                if (Geolocator != null)
                {

                    try
                    {
                        if (Geolocator.IsListening)
                        {
                            Logger.Info("Stop Location Listener");
                            Geolocator.StopListening();
                        }
                        else
                        {
                            Logger.Info(" Location Listener is not listening");
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                    }

                    SetGeoLocationStatus();

                    if (CheckTimer != null)
                    {
                        CheckTimer.Elapsed -= CheckGeoLocationStatus;
                        CheckTimer.Stop();
                        CheckTimer.Dispose();
                        CheckTimer = null;
                    }
                }
            }
        }

        public void RestartLocation()
        {
            lock (this)
            {
                // Monitor locks are re-entrant, so the nested locks in StopLocation and
                // StartLocation do not block this call.
                StopLocation();
                StartLocation();
            }
        }


        public void SetGeoLocationStatus()
        {
            lock (this)
            {
                GeoLocationIsEnable = Geolocator.IsGeolocationEnabled;
                ListeningIsEnable = Geolocator.IsListening;
            }
        }

        /// <summary>
        /// Runs on the geolocator's event thread without taking the lock.
        /// </summary>
        void OnPositionChanged(object sender, PositionEventArgs e)
        {
            LastPositionUpdate = DateTime.UtcNow;

            // A fix that is not newer than the latest is dropped; the fifth drop in a row (count 5
            // > 4) clears LatestPosition, so the next fix is accepted whatever its timestamp.
            if (LatestPosition != null && LatestPosition.Timestamp >= e.Position.Timestamp.UtcDateTime)
            {
                CountDiscardedPositions++;
                if (CountDiscardedPositions > 4)
                {
                    LatestPosition = null;
                    CountDiscardedPositions = 0;
                }

                return;
            }

            // The drop counter resets on an accepted fix only after an accurate fix has been
            // recorded.
            if (LastPosition != null)
                CountDiscardedPositions = 0;

            var lp = new LocationPosition
            {
                Accuracy = Convert.ToInt32(e.Position.Accuracy),
                Altitude = Convert.ToInt32(e.Position.Altitude),
                AltitudeAccuracy = Convert.ToInt32(e.Position.AltitudeAccuracy),
                Heading = Convert.ToInt32(e.Position.Heading),
                Latitude = e.Position.Latitude,
                Longitude = e.Position.Longitude,
                Speed = Convert.ToInt32(e.Position.Speed * 3.6), // Multiply by 3.6 to get km/h
                Timestamp = e.Position.Timestamp.UtcDateTime,
                IsGpsPosition = e.Position.IsGpsPosition
            };


            // Only accurate GPS fixes drive stop detection and become LastPosition.
            if (lp.Accuracy < MinAccuracy && lp.IsGpsPosition)
            {
                // A stop keeps its first time: slow fixes at t=0 s and t=5 s both carry StopTime
                // t=0. Distance is 0 and the walking allowance resets.
                if (lp.Speed < SpeedDetectStopThreshold)
                {
                    lp.Distance = 0;

                    if (LastPosition != null)
                        lp.StopTime = LastPosition.StopTime ?? e.Position.Timestamp.UtcDateTime; // keeps the First time when speed is smaller than a threshold
                    else
                        lp.StopTime = e.Position.Timestamp.UtcDateTime;

                    BoundLack = 0;
                }
                else
                {
                    // With thresholds 5 and 10, a 7 km/h fix after a stop keeps the stop time;
                    // BoundLack climbs from 0 to 5, so at most five such fixes in a row do this.
                    if (lp.Speed < SpeedWalkThreshold && BoundLack < 5 && LastPosition != null && LastPosition.StopTime != null)
                    {
                        lp.StopTime = LastPosition.StopTime;
                        lp.Distance = GeofenceUtils.DistanceBetween(LastPosition.Latitude, LastPosition.Longitude,
                                                                                lp.Latitude, lp.Longitude);
                        BoundLack++;
                    }
                    else
                    {
                        // Moving: the stop ends and distance is measured from the last accurate
                        // fix, or is 0 for the first.
                        lp.StopTime = null;

                        if (LastPosition != null)
                            lp.Distance = GeofenceUtils.DistanceBetween(LastPosition.Latitude, LastPosition.Longitude,
                                                                                lp.Latitude, lp.Longitude);
                        else
                            lp.Distance = 0;
                    }
                }

                LastPosition = lp;
            }
            else
            {
                // Poor or non-GPS fix: no distance, stop time carried over, LastPosition left as
                // is.
                lp.Distance = 0;
                lp.StopTime = LastPosition?.StopTime;  //Keep the StopTime when the GPS fix is poor

            }

            SetLatestPosition(lp);

            // Every fix that passes the ordering check is dispatched, poor ones included.
            DispatchToListeners(new LocationPositionEvent(LocationPositionEventType.Location, lp));
        }

        void OnListeningError(object sender, PositionErrorEventArgs e)
        {
            Logger.Info("Listening Error " + e.Error.ToString());

            // Status flags are refreshed here without the lock before observers receive the error
            // name.
            GeoLocationIsEnable = Geolocator.IsGeolocationEnabled;
            ListeningIsEnable = Geolocator.IsListening;

            DispatchToListeners(new LocationPositionEvent(LocationPositionEventType.Error, e.Error.ToString()));
        }

        private void SetLatestPosition(LocationPosition locationPosition)
        {
            LatestPosition = locationPosition;
        }

        public void Subscribe(ILocationObserver observer)
        {
            lock (this)
            {
                // Duplicates are ignored; StartLocation is called every time and returns early if
                // already listening.
                if (!IsSubscribed(observer))
                {
                    Observers.Add(observer);
                }

                StartLocation();
            }
        }

        public void Unsubscribe(ILocationObserver observer)
        {
            lock (this)
            {
                if (IsSubscribed(observer))
                {
                    Observers.Remove(observer);
                }

                // Stops the listener once no observer is left, even when the given observer was
                // not subscribed.
                if (Observers.Count == 0)
                {
                    StopLocation();
                }
            }
        }

        public bool IsSubscribed(ILocationObserver observer)
        {
            return Observers.Contains(observer);
        }

        public bool UnsubscribeAll()
        {
            lock (this)
            {
                Observers.Clear();
                StopLocation();
                // Always true, since the list is cleared under the lock and StopLocation adds no
                // observers.
                return Observers.Count == 0;
            }
        }

        public void DispatchToListeners(LocationPositionEvent lpe)
        {
            // Runs on the geolocator's event thread; observers are notified outside the lock.
            List<ILocationObserver> snapshot;
            lock (this)
            {
                snapshot = new List<ILocationObserver>(Observers);
            }
            snapshot.ForEach(i => i.Update(lpe));
        }

        private void CheckGeoLocationStatus(object sender, ElapsedEventArgs e)
        {
            SetGeoLocationStatus();

            // Geolocation is off while the listener still reports listening, more than 5 min after
            // it was opened: drop all observers and stop.
            if (!GeoLocationIsEnable && ListeningIsEnable && LastTimeGpsOpen.GetSecondsFromUtcNow() > 300) //5 min
            {
                Logger.Info($" Unsubscribe All - GeoLocation is Off -  GeoLocationIsEnable: {GeoLocationIsEnable} ListeningIsEnable: {ListeningIsEnable}");
                UnsubscribeAll();
            }
            else
            {
                // Geolocation is back on but the listener is not running: restart it.
                if (GeoLocationIsEnable && !ListeningIsEnable)
                {
                    Logger.Info($" Restarting Location Listener -  GeoLocationIsEnable: {GeoLocationIsEnable} ListeningIsEnable: {ListeningIsEnable}");
                    RestartLocation();
                }
            }

            // No fix for 180 s and the listener opened over 1200 s ago: force a restart. When
            // permission is granted, this resets LastTimeGpsOpen, so the next forced restart waits
            // another 1200 s. Both checks may restart in the same tick.
            if (LastPositionUpdate.GetSecondsFromUtcNow() > 180 && LastTimeGpsOpen.GetSecondsFromUtcNow() > 1200)
            {
                Logger.Info($" Restarting Location Listener -  LastPositionUpdate: {LastPositionUpdate.GetSecondsFromUtcNow()} LastTimeGpsOpen: {LastTimeGpsOpen.GetSecondsFromUtcNow()}");
                RestartLocation();
            }
        }
    }
}
