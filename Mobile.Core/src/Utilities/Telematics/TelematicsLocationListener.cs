/*
 * Receives location events, filters them, and hands the newest accepted one to a
 * TelematicsProcessor from a long-running background loop. Start compares the clock with the
 * configured working-time window and either launches the loop through StartListener or arms a
 * static 60-second timer that calls Start again. Each pass of RunAsync re-checks the window:
 * inside it, the loop subscribes to the reader and waits on LockPosition for Update to enqueue and
 * pulse; outside it, the loop calls Stop(true), which cancels the loop and re-enters Start. The
 * queue and reference position are guarded by LockPosition, and launching and stopping by
 * LockerListener.
 */
using Mobile.Core;
using Mobile.Core.Bus;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities.Telematics
{
    public class TelematicsLocationListener : ILocationObserver
    {
        /// <summary>
        /// Passed to AreCoordinatesValid as a speed limit: 0.075 metres per millisecond is 75 m/s,
        /// about 270 km/h.
        /// </summary>
        private const double MaxValidDistanceInMetersPerMillisecond = 0.075;
        /// <summary>
        /// Guards Positions, LastReceivedPosition and InvalidCoordinateCount, and is the monitor
        /// that RunAsync waits on and that Update and Stop pulse.
        /// </summary>
        private readonly object LockPosition = new object();
        /// <summary>
        /// Serializes StartListener, Stop and the reset after a failed init, so only one loop is
        /// launched per running flag.
        /// </summary>
        private readonly object LockerListener = new object();
        private ConcurrentQueue<TelematicsPosition> Positions = new ConcurrentQueue<TelematicsPosition>();
        /// <summary>
        /// Reference for the speed check on the next event; it is null until the first location
        /// event arrives.
        /// </summary>
        private TelematicsPosition LastReceivedPosition;
        /// <summary>
        /// Counts rejected positions since the last accepted one; used only to throttle logging.
        /// </summary>
        private int InvalidCoordinateCount;
        /// <summary>
        /// Static, so the timer and the running flag below are shared by every instance of this
        /// class.
        /// </summary>
        private static System.Timers.Timer StartListenerTimer;
        private static bool IsLocationListenerRunning = false;
        /// <summary>
        /// Reset at the top of each loop pass and set when the clock is outside the working window.
        /// </summary>
        private bool IsLocationListenerPendingStop = false;

        private ILogger Logger { get; set; }
        private LocationReader GpsReader { get; set; }
        private TelematicsConfigurationResponse TelematicsConfiguration { get; set; }
        private TelematicsProcessor TelematicsProcessor { get; set; }
        private BusManager BusManager { get; set; }

        /// <summary>
        /// A new source is created on each launch; RunAsync polls it to end its loop.
        /// </summary>
        private CancellationTokenSource CancelSource { get; set; }
        private CancellationToken CancellationToken { get; set; }
        private Task ListenerTask { get; set; }

        public TelematicsLocationListener(TelematicsConfigurationResponse telematicsConfiguration, TelematicsProcessor telematicsProcessor, LocationReader gpsReader, ILogger logger, BusManager busManager)
        {
            TelematicsConfiguration = telematicsConfiguration;
            TelematicsProcessor = telematicsProcessor;
            GpsReader = gpsReader;
            Logger = logger;
            BusManager = busManager;
        }

        /// <summary>
        /// Runs as the body of the task started by StartListener. If processor init throws, it
        /// clears the running flag under LockerListener so a later Start can launch again.
        /// </summary>
        public async Task RunAsync()
        {
            Logger.Info("[Telematics] Telematics running ...");

            try
            {
                await TelematicsProcessor.InitAsync(TelematicsConfiguration);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                lock (LockerListener)
                {
                    ListenerTask = null;
                    IsLocationListenerRunning = false;
                }
                return;
            }

            // Keep looping until cancellation requested
            while (!CancelSource.IsCancellationRequested)
            {
                try
                {
                    IsLocationListenerPendingStop = false;
                    TelematicsPosition position = null;

                    try
                    {
                        if (TelematicsConfiguration.TrackingTime != null)
                        {
                            // When either bound is empty or TrackingTime is null, tracking runs at
                            // all hours.
                            if (!string.IsNullOrEmpty(TelematicsConfiguration.TrackingTime.WorkingTimeStart) && !string.IsNullOrEmpty(TelematicsConfiguration.TrackingTime.WorkingTimeStop))
                            {
                                // ParseExact with "H:mm:ss" and no date part gives today's date at
                                // that time, so "8:00:00" becomes today at 08:00; a value without
                                // seconds throws and lands in the catch below.
                                var currentDate = DateTime.Now;
                                var workDayStart = DateTime.ParseExact(TelematicsConfiguration.TrackingTime.WorkingTimeStart, "H:mm:ss", null);
                                var workDayStop = DateTime.ParseExact(TelematicsConfiguration.TrackingTime.WorkingTimeStop, "H:mm:ss", null);
                                // The start and stop times parse onto today's date. A window that
                                // crosses midnight (stop earlier than start) counts as outside
                                // only between stop and start.
                                if (workDayStop < workDayStart
                                    ? currentDate.IsBefore(workDayStart) && currentDate.IsAfter(workDayStop)
                                    : currentDate.IsBefore(workDayStart) || currentDate.IsAfter(workDayStop))
                                {
                                    // Example: with window 8:00:00–17:00:00 at 18:30 this branch
                                    // runs, and the flag makes the code below skip the wait and
                                    // call Stop(true).
                                    Logger.Info($"[Telematics] Stop GPS Location: {workDayStart} < {currentDate} > {workDayStop}");
                                    IsLocationListenerPendingStop = true;
                                }
                                else
                                {
                                    StartLocation();
                                }
                            }
                            else
                            {
                                StartLocation();
                            }
                        }
                        else
                        {
                            StartLocation();
                        }
                    }
                    catch (Exception ex)
                    {
                        // On any error, such as a malformed time, the reader is subscribed anyway
                        // so tracking continues.
                        Logger.Error(ex);
                        StartLocation();
                    }

                    if (!IsLocationListenerPendingStop)
                    {
                        lock (LockPosition)
                        {
                            // An empty queue makes Monitor.Wait release the lock for up to 30000
                            // ms until Update or Stop pulses; a timeout leaves position null and
                            // the loop starts another pass.
                            if (Positions.Count > 0 || Monitor.Wait(LockPosition, 30000))
                            {
                                // Drains the whole queue and keeps only the last item: with three
                                // queued positions only the third reaches ProcessAsync.
                                while (!Positions.IsEmpty && !CancelSource.IsCancellationRequested)
                                {
                                    _ = Positions.TryDequeue(out position);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Cancels this loop and calls Start; because the clock is outside the
                        // window, Start arms the retry timer rather than launching again.
                        Stop(true);
                    }

                    if (position != null && !CancelSource.IsCancellationRequested)
                    {
                        // Called outside LockPosition, so Update can keep enqueuing while
                        // processing runs.
                        await TelematicsProcessor.ProcessAsync(position);
                        position = null;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }

            // Unsubscribes and clears the running flag so that the next StartListener launches a
            // fresh loop.
            StopLocation();
            ListenerTask = null;
            IsLocationListenerRunning = false;
        }

        /// <summary>
        /// Only Location-type events are handled; both timestamps are converted to UTC before
        /// validation.
        /// </summary>
        public void Update(LocationPositionEvent lpe)
        {
            if (lpe.LocationPositionEventType == LocationPositionEventType.Location)
            {
                lock (LockPosition)
                {
                    var newPosition = new TelematicsPosition
                    {
                        Timestamp = lpe.LocationPosition.Timestamp.ToUniversalTime(),
                        Latitude = lpe.LocationPosition.Latitude,
                        Longitude = lpe.LocationPosition.Longitude,
                        Altitude = lpe.LocationPosition.Altitude,
                        AltitudeAccuracy = lpe.LocationPosition.AltitudeAccuracy,
                        Accuracy = lpe.LocationPosition.Accuracy,
                        Heading = lpe.LocationPosition.Heading,
                        Speed = lpe.LocationPosition.Speed,
                        Distance = lpe.LocationPosition.Distance,
                        StopTime = lpe.LocationPosition.StopTime?.ToUniversalTime(),
                        IsGpsPosition = lpe.LocationPosition.IsGpsPosition
                    };

                    // The first event only becomes the reference and is never queued.
                    if (LastReceivedPosition == null)
                    {
                        LastReceivedPosition = newPosition;
                        return;
                    }

                    if (newPosition.AreCoordinatesValid(LastReceivedPosition, MaxValidDistanceInMetersPerMillisecond, true))
                    {
                        // Only positions whose Accuracy is below the reader's MinAccuracy are
                        // queued, but any valid position still becomes the new reference.
                        if (newPosition.Accuracy < GpsReader.MinAccuracy)
                        {
                            Positions.Enqueue(newPosition);

                            // Wakes RunAsync from Monitor.Wait; Pulse must be called while holding
                            // LockPosition, which this block does.
                            Monitor.Pulse(LockPosition);
                        }
                        InvalidCoordinateCount = 0;
                        LastReceivedPosition = newPosition;
                    }
                    else
                    {
                        InvalidCoordinateCount++;

                        // Logs on the 5th, 10th, 15th rejection in a row, and so on.
                        if (InvalidCoordinateCount % 5 == 0)
                        {
                            Logger.Info($"[Telematics] isGps: {newPosition.IsGpsPosition} - Invalid coordinate:  {newPosition?.Distance2Location(LastReceivedPosition)} in {(newPosition?.Timestamp - LastReceivedPosition?.Timestamp)?.TotalMilliseconds} Accuracy:{newPosition.Accuracy}");
                        }

                        // A rejected GPS fix still becomes the reference, so the next check
                        // measures from it; a rejected non-GPS position keeps the old reference.
                        if (newPosition.IsGpsPosition)
                        {
                            LastReceivedPosition = newPosition;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The window test here is the complement of the one in RunAsync. If the clock is outside
        /// the window, a 60000 ms auto-reset timer is created once (guarded by the static null
        /// check) and keeps calling Start; if anything throws, the listener is launched anyway.
        /// </summary>
        public void Start()
        {
            try
            {
                if (TelematicsConfiguration.TrackingTime != null)
                {
                    if (!string.IsNullOrEmpty(TelematicsConfiguration.TrackingTime.WorkingTimeStart) && !string.IsNullOrEmpty(TelematicsConfiguration.TrackingTime.WorkingTimeStop))
                    {
                        var currentDate = DateTime.Now;
                        var workDayStart = DateTime.ParseExact(TelematicsConfiguration.TrackingTime.WorkingTimeStart, "H:mm:ss", null);
                        var workDayStop = DateTime.ParseExact(TelematicsConfiguration.TrackingTime.WorkingTimeStop, "H:mm:ss", null);
                        if (workDayStop < workDayStart
                            ? currentDate.IsAfter(workDayStart) || currentDate.IsBefore(workDayStop)
                            : currentDate.IsAfter(workDayStart) && currentDate.IsBefore(workDayStop))
                        {
                            Logger.Info($"[Telematics] Telematics is starting: {workDayStart} - {workDayStop}");
                            StartListener();
                        }
                        else
                        {
                            Logger.Info($"[Telematics] Telematics not started check every 60 sec. StartListenerTimer is null: {StartListenerTimer == null}");

                            if (StartListenerTimer == null)
                            {
                                StartListenerTimer = new System.Timers.Timer(60000);
                                StartListenerTimer.AutoReset = true;
                                StartListenerTimer.Elapsed += StartListenerTimer_Elapsed;
                                StartListenerTimer.Start();
                            }
                        }
                    }
                    else
                    {
                        Logger.Info("[Telematics] Telematics is starting (no Working Time)");
                        StartListener();
                    }
                }
                else
                {
                    Logger.Info("[Telematics] Telematics is starting (no Working Time)");
                    StartListener();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                StartListener();
            }
        }

        /// <summary>
        /// Fires on a timer thread every 60 seconds until a call to Start reaches StartListener,
        /// which disposes the timer.
        /// </summary>
        private void StartListenerTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Logger.Info("[Telematics] Start Listener Timer");
            Start();
        }

        /// <summary>
        /// Disposes any retry timer first, then launches a loop only if none is running, so
        /// repeated calls are logged and ignored.
        /// </summary>
        private void StartListener()
        {
            lock (LockerListener)
            {
                if (StartListenerTimer != null)
                {
                    StartListenerTimer.Elapsed -= StartListenerTimer_Elapsed;
                    StartListenerTimer.Stop();
                    StartListenerTimer.Dispose();
                    StartListenerTimer = null;
                }

                if (!IsLocationListenerRunning)
                {
                    CancelSource = new CancellationTokenSource();
                    CancellationToken = CancelSource.Token;
                    // Kick off asynchronous stream consumption
                    ListenerTask = Task.Factory.StartNew(RunAsync, CancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default).Unwrap();

                    IsLocationListenerRunning = true;
                    BusManager.Publish(new TelematicsStartedEvent(this));
                    Logger.Info("[Telematics] Starting Listener");
                }
                else
                {
                    Logger.Info("[Telematics] Listener already started");
                }
            }
        }

        /// <summary>
        /// Cancels the loop, unsubscribes from the reader, and pulses LockPosition so a loop
        /// blocked in Monitor.Wait wakes at once instead of after 30 s. With scheduleRestart it
        /// calls Start, which re-enters LockerListener on the same thread. The stopped event is
        /// published even when a step throws.
        /// </summary>
        public void Stop(bool scheduleRestart = false)
        {
            lock (LockerListener)
            {
                try
                {
                    // Cancel asynchronous stream processing
                    CancelSource?.Cancel();

                    StopLocation();

                    lock (LockPosition)
                    {
                        Monitor.Pulse(LockPosition);
                    }

                    TelematicsProcessor.LocationUpdatesStoppedAsync().RunAsync();

                    if (scheduleRestart)
                    {
                        Start();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
                finally
                {
                    BusManager.Publish(new TelematicsStoppedEvent(this));
                }
            }
        }

        /// <summary>
        /// Replaces the configuration used by the window checks; the running loop reads it on its
        /// next pass.
        /// </summary>
        public async Task UpdateTelematicsConfigurationAsync(TelematicsConfigurationResponse telematicsConfiguration)
        {
            TelematicsConfiguration = telematicsConfiguration;
            await TelematicsProcessor.UpdateTelematicsConfigurationAsync(TelematicsConfiguration);
        }

        /// <summary>
        /// The check and the subscribe run under one lock, so concurrent calls from this class
        /// subscribe it only once.
        /// </summary>
        private void StartLocation()
        {
            lock (this)
            {
                if (!GpsReader.IsSubscribed(this))
                {
                    GpsReader.Subscribe(this);

                    Logger.Info($"[Telematics] Start Location - Subscribed: {GpsReader.IsSubscribed(this)}");
                }
            }
        }

        /// <summary>
        /// Same check-then-act pattern as StartLocation; it is called both from Stop and at the end
        /// of RunAsync.
        /// </summary>
        private void StopLocation()
        {
            lock (this)
            {
                if (GpsReader.IsSubscribed(this))
                {
                    GpsReader.Unsubscribe(this);
                    Logger.Info($"[Telematics] Stop Location - Subscribed: {GpsReader.IsSubscribed(this)}");
                }
            }
        }
    }
}
