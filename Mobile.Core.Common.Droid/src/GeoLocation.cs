/*
 * Wraps the Android LocationManager to provide continuous position updates, reverse geocoding and
 * location timestamps. The constructor captures the application context, the location manager and
 * the provider names, leaving out the passive and fused providers. StartListening builds a
 * continuous listener, subscribes to its events and registers it with each provider. Listener
 * callbacks pass through OnListenerPositionChanged, which stores lastPosition under positionSync
 * and re-raises PositionChanged. OnListenerPositionError ends the session and re-raises
 * PositionError. StartListening and StopListening lock on the instance, and the listener field
 * alone marks whether a session is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Locations;
using Android.OS;
using AndroidX.Core.Content;
using Mobile.Core.Utilities;
using Address = Mobile.Core.Utilities.Address;

namespace Mobile.Core.Common.Droid
{
    public partial class GeoLocation : IGeoLocation
    {
        /// <summary>
        /// GetTimestamp adds Location.Time milliseconds to this UTC origin, so a Time of 1000 gives
        /// one second past the epoch.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Not readonly because CheckPermission may rebuild the list once permission is granted.
        /// </summary>
        private string[] Providers;
        private readonly LocationManager Manager;
        private GeoLocationContinuousListener listener;
        private GeoPosition lastPosition;
        private readonly object positionSync = new object();
        private Context Context;
        private ILogger Logger;

        public GeoLocation(ILogger logger)
        {
            Context = Android.App.Application.Context;
            Manager = (LocationManager)Context.GetSystemService(Context.LocationService);
            // With passive and fused removed, IsGeolocationAvailable is false on a device that
            // offers only those two.
            Providers = Manager.GetProviders(false).Where(s => s != LocationManager.PassiveProvider && s != LocationManager.FusedProvider).ToArray();
            Logger = logger;
        }

        public event EventHandler<PositionErrorEventArgs> PositionError;
        public event EventHandler<PositionEventArgs> PositionChanged;

        public bool IsListening => listener != null;
        public double DesiredAccuracy { get; set; }
        public bool SupportsHeading => true;
        public bool UseBestAccuracyForSpotLocation { get; set; }
        public bool IsGeolocationAvailable => Providers.Length > 0;

        private bool CheckPermission()
        {
            if (ContextCompat.CheckSelfPermission(Context, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted)
            {
                // If construction found no usable provider, the list is queried again once fine
                // location is granted, and this time only the passive provider is dropped.
                if (!IsGeolocationAvailable)
                {
                    Providers = Manager.GetProviders(false).Where(s => s != LocationManager.PassiveProvider).ToArray();
                }

                return true;
            }

            return false;
        }

        public Task<GeoPosition> GetPositionAsync(TimeSpan? timeout, CancellationToken? cancelToken)
        {
            // A null timeout becomes Timeout.Infinite (-1), so no token is created; a 5-second
            // timeout gives 5000 and a source that cancels after 5000 ms.
            int timeoutMilliseconds = timeout.HasValue ? (int)timeout.Value.TotalMilliseconds : Timeout.Infinite;
            // A caller's token is passed on unchanged, and a zero timeout creates no token.
            if (cancelToken == null && timeoutMilliseconds > 0)
            {
                cancelToken = new CancellationTokenSource(timeoutMilliseconds).Token;
            }

            return GetPositionAsync(timeoutMilliseconds, cancelToken);
        }

        public async Task<IEnumerable<Address>> GetAddressesForPositionAsync(GeoPosition geoPosition)
        {
            if (geoPosition == null)
            {
                throw new ArgumentNullException(nameof(GeoLocation));
            }

            using (var geocoder = new Android.Locations.Geocoder(Android.App.Application.Context))
            {
                // Asks the platform geocoder for at most 10 addresses near the point.
                var addresses = await geocoder.GetFromLocationAsync(geoPosition.Latitude, geoPosition.Longitude, 10);

                // Select is lazy, so the copy into Address objects happens when the caller
                // enumerates the result.
                return addresses.Select(address => new Address
                {
                    Longitude = address.Longitude,
                    Latitude = address.Latitude,
                    FeatureName = address.FeatureName,
                    PostalCode = address.PostalCode,
                    SubLocality = address.SubLocality,
                    CountryCode = address.CountryCode,
                    CountryName = address.CountryName,
                    Thoroughfare = address.Thoroughfare,
                    SubThoroughfare = address.SubThoroughfare,
                    Locality = address.Locality,
                    AdminArea = address.AdminArea,
                    SubAdminArea = address.SubAdminArea
                });
            }
        }

        public void StartListening(int minTime, double minDistance)
        {
            // Locking the instance keeps concurrent Start and Stop calls from both seeing a null
            // listener.
            lock (this)
            {
                // minTime is in milliseconds and sets both the listener's interval and the
                // platform update interval.
                if (minTime < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(minTime));
                }

                // sanity check
                if (minDistance < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(minDistance));
                }

                // A second start throws instead of replacing the listener; StopListening must run
                // first.
                if (IsListening)
                {
                    throw new InvalidOperationException("This Geolocator is already listening");
                }

                // When location is disabled, the method returns without creating a listener, and
                // IsListening stays false.
                if (IsGeolocationEnabled)
                {
                    listener = new GeoLocationContinuousListener(Manager, TimeSpan.FromMilliseconds(minTime), Providers, Logger);
                    listener.PositionChanged += OnListenerPositionChanged;
                    listener.PositionError += OnListenerPositionError;

                    // Updates arrive on the calling thread's looper if it has one, and otherwise
                    // on the main thread.
                    var looper = Looper.MyLooper() ?? Looper.MainLooper;

                    for (int i = 0; i < Providers.Length; ++i)
                    {
                        Manager.RequestLocationUpdates(Providers[i], minTime, (float)minDistance, listener, looper);
                    }
                }
            }
        }

        /// <summary>
        /// Stop listening to location/error events
        /// </summary>
        public void StopListening()
        {
            lock (this)
            {
                // Returns at once when not listening, so repeated calls such as the one from
                // OnListenerPositionError do nothing.
                if (listener == null)
                {
                    return;
                }
                listener.PositionChanged -= OnListenerPositionChanged;
                listener.PositionError -= OnListenerPositionError;

                for (int i = 0; i < Providers.Length; ++i)
                {
                    // RemoveUpdates takes the listener, not a provider, and unregisters it from
                    // every provider it was registered with.
                    Manager.RemoveUpdates(listener);
                }
                // Clearing the field makes IsListening false, so OnListenerPositionChanged drops
                // late callbacks.
                listener = null;
            }
        }

        private void OnListenerPositionChanged(object sender, PositionEventArgs e)
        {
            if (!IsListening) // ignore anything that might come in afterwards
            {
                return;
            }

            // Holding positionSync across the store and the raise keeps lastPosition matching the
            // most recent PositionChanged.
            lock (positionSync)
            {
                lastPosition = e.Position;

                PositionChanged?.Invoke(this, e);
            }
        }

        private void OnListenerPositionError(object sender, PositionErrorEventArgs e)
        {
            // The session ends before subscribers are told, so error handlers see IsListening
            // false and can call StartListening again.
            StopListening();

            PositionError?.Invoke(this, e);
        }

        internal static DateTimeOffset GetTimestamp(Location location)
        {
            return new DateTimeOffset(Epoch.AddMilliseconds(location.Time));
        }

        /// <summary>
        /// Reports only whether the GPS provider is enabled; the network provider is not
        /// considered.
        /// </summary>
        public bool IsDeviceLocationServicesEnable()
        {
            return Manager.IsProviderEnabled(LocationManager.GpsProvider);
        }
    }
}
