/*
 * Feeds continuous position updates to the rest of the code through two events. Each fix from the
 * Android location manager is either forwarded as a GeoPosition or dropped in favour of the
 * provider already in use. The set of enabled providers is tracked so that losing the last one
 * raises an error instead of a silent stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Locations;
using Android.OS;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid
{
    /// <summary>
    /// Listener for StartListening: passes on each fix of the provider in use; a fix from another
    /// provider takes over once the current one is older than the time period or less accurate.
    /// Raises PositionError when the last enabled provider goes away.
    /// </summary>
    public class GeoLocationContinuousListener : Java.Lang.Object, ILocationListener
    {
        /// <summary>
        /// Starts as the given providers that are enabled, and is changed from provider callbacks
        /// under its own lock.
        /// </summary>
        private readonly HashSet<string> activeProviders;
        private readonly LocationManager manager;
        private readonly TimeSpan timePeriod;
        private readonly ILogger logger;
        private Location lastLocation;

        public GeoLocationContinuousListener(LocationManager manager, TimeSpan timePeriod, string[] providers, ILogger logger)
        {
            this.manager = manager;
            this.timePeriod = timePeriod;
            this.logger = logger;
            activeProviders = providers.Where(manager.IsProviderEnabled).ToHashSet();
        }

        public event EventHandler<PositionEventArgs> PositionChanged;
        public event EventHandler<PositionErrorEventArgs> PositionError;

        public void OnLocationChanged(Location location)
        {
            // Only a switch to another provider while the old one is still enabled is weighed; the
            // first fix and fixes from the same provider always pass.
            if (lastLocation != null && location.Provider != lastLocation.Provider && manager.IsProviderEnabled(lastLocation.Provider))
            {
                var lastAge = GeoLocation.GetTimestamp(location) - GeoLocation.GetTimestamp(lastLocation);
                // Example with a 10 s period: after a GPS fix of accuracy 10, a network fix 5 s
                // newer with accuracy 40 is dropped; the same fix 15 s newer is taken.
                if (lastAge < timePeriod && location.Accuracy > lastLocation.Accuracy)
                {
                    return;
                }
            }

            lastLocation = location;
            PositionChanged?.Invoke(this, new PositionEventArgs(GeoLocation.ToGeoPosition(location)));
        }

        public void OnProviderDisabled(string provider)
        {
            lock (activeProviders)
            {
                // No error is raised when the provider was not tracked or when others remain.
                if (!activeProviders.Remove(provider) || activeProviders.Count > 0)
                {
                    return;
                }
            }

            logger?.Warn($"Location provider {provider} disabled, none left");
            PositionError?.Invoke(this, new PositionErrorEventArgs(GeolocationError.PositionUnavailable));
        }

        public void OnProviderEnabled(string provider)
        {
            lock (activeProviders)
            {
                activeProviders.Add(provider);
            }
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
            // Other statuses, such as temporarily unavailable, change nothing.
            if (status == Availability.Available)
            {
                OnProviderEnabled(provider);
            }
            else if (status == Availability.OutOfService)
            {
                OnProviderDisabled(provider);
            }
        }
    }
}
