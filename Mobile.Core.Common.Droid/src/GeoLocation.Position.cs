/*
 * Gets one position on Android. While the class is listening, the stored last fix is returned, or
 * the task waits for the next PositionChanged event. Otherwise a SingleFixListener is registered
 * with every enabled provider and completes a shared TaskCompletionSource. A linked token source
 * merges the caller's token with the timeout; when it fires, the listener hands its best fix so
 * far to the task. However the task ends, the location updates are removed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Locations;
using Android.OS;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid
{
    public partial class GeoLocation
    {
        /// <summary>
        /// Needs fine-location permission and at least one enabled provider.
        /// </summary>
        public bool IsGeolocationEnabled => CheckPermission() && Providers.Any(Manager.IsProviderEnabled);

        /// <summary>
        /// While listening, the last fix (or the next one) is the answer. Otherwise every enabled
        /// provider is asked for one fix: the first one wins, or with UseBestAccuracyForSpotLocation
        /// the first within DesiredAccuracy, else the best one seen when the timeout or token ends.
        /// </summary>
        private Task<GeoPosition> GetPositionAsync(int timeoutMilliseconds, CancellationToken? cancelToken)
        {
            // Linked to the caller's token, so either the caller or the timeout can end the wait.
            var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancelToken ?? CancellationToken.None);
            // A timeout of zero or less sets no timer, so only the caller's token can then end a
            // wait that gets no fix.
            if (timeoutMilliseconds > 0)
            {
                timeoutSource.CancelAfter(timeoutMilliseconds);
            }

            var token = timeoutSource.Token;
            // Continuations run asynchronously so that TrySetResult, called from a location
            // callback, does not run the awaiting code inline on that thread.
            var tcs = new TaskCompletionSource<GeoPosition>(TaskCreationOptions.RunContinuationsAsynchronously);

            if (IsListening)
            {
                lock (positionSync)
                {
                    if (lastPosition != null)
                    {
                        return Task.FromResult(lastPosition);
                    }

                    EventHandler<PositionEventArgs> gotPosition = null;
                    // The handler removes itself, so only the first position after the call
                    // completes the task.
                    gotPosition = (s, e) =>
                    {
                        PositionChanged -= gotPosition;
                        tcs.TrySetResult(e.Position);
                    };
                    PositionChanged += gotPosition;
                    // On this path a timeout gives a cancelled task, not a best fix.
                    token.Register(() => tcs.TrySetCanceled());
                    return tcs.Task;
                }
            }

            if (!CheckPermission())
            {
                throw new GeolocationException(GeolocationError.Unauthorized);
            }

            var enabledProviders = Providers.Where(Manager.IsProviderEnabled).ToArray();
            if (enabledProviders.Length == 0)
            {
                throw new GeolocationException(GeolocationError.PositionUnavailable);
            }

            // Without UseBestAccuracyForSpotLocation the threshold is double.MaxValue, so the
            // first fix of any accuracy completes the task.
            var listener = new SingleFixListener(tcs, UseBestAccuracyForSpotLocation ? DesiredAccuracy : double.MaxValue);
            // Runs on success, cancel or Finish alike, so the providers stop sending updates to
            // the listener.
            tcs.Task.ContinueWith(_ => Manager.RemoveUpdates(listener));
            token.Register(listener.Finish);

            // Callbacks come on this thread's looper when it has one, otherwise on the main
            // looper.
            var looper = Looper.MyLooper() ?? Looper.MainLooper;
            foreach (var provider in enabledProviders)
            {
                Manager.RequestLocationUpdates(provider, 0, 0, listener, looper);
            }

            return tcs.Task;
        }

        internal static GeoPosition ToGeoPosition(Location location) => new GeoPosition
        {
            Latitude = location.Latitude,
            Longitude = location.Longitude,
            Accuracy = location.Accuracy,
            Altitude = location.Altitude,
            Heading = location.Bearing,
            Speed = location.Speed,
            Timestamp = GetTimestamp(location),
            IsGpsPosition = location.Provider == LocationManager.GpsProvider
        };

        private class SingleFixListener(TaskCompletionSource<GeoPosition> tcs, double desiredAccuracy) : Java.Lang.Object, ILocationListener
        {
            private Location best;

            public void OnLocationChanged(Location location)
            {
                lock (this)
                {
                    // Smaller accuracy values are tighter fixes. Example with desiredAccuracy 30:
                    // a fix of 50 becomes best but does not complete the task; a later fix of 20
                    // replaces it and completes the task.
                    if (best == null || location.Accuracy < best.Accuracy)
                    {
                        best = location;
                    }
                }

                if (location.Accuracy <= desiredAccuracy)
                {
                    tcs.TrySetResult(ToGeoPosition(location));
                }
            }

            /// <summary>
            /// On timeout or cancel: the best fix so far, or cancelled when none came.
            /// </summary>
            public void Finish()
            {
                lock (this)
                {
                    if (best != null)
                    {
                        tcs.TrySetResult(ToGeoPosition(best));
                    }
                    else
                    {
                        tcs.TrySetCanceled();
                    }
                }
            }

            public void OnProviderDisabled(string provider)
            {
            }

            public void OnProviderEnabled(string provider)
            {
            }

            public void OnStatusChanged(string provider, Availability status, Bundle extras)
            {
            }
        }
    }
}
