/*
 * Declares the geolocation contract in two modes. The first is a one-shot GetPositionAsync with an
 * optional timeout and cancellation token. The second is continuous listening between
 * StartListening and StopListening, with results reported through the PositionChanged and
 * PositionError events. GetAddressesForPositionAsync turns a GeoPosition into addresses.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities
{
    public interface IGeoLocation
    {
        event EventHandler<PositionErrorEventArgs> PositionError;

        event EventHandler<PositionEventArgs> PositionChanged;

        double DesiredAccuracy { get; set; }

        bool UseBestAccuracyForSpotLocation { get; set; }

        bool IsListening { get; }

        bool SupportsHeading { get; }

        bool IsGeolocationAvailable { get; }

        bool IsGeolocationEnabled { get; }

        Task<GeoPosition> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null);

        void StartListening(int minTime, double minDistance);

        void StopListening();

        Task<IEnumerable<Address>> GetAddressesForPositionAsync(GeoPosition geoPosition);

        bool IsDeviceLocationServicesEnable();
    }
}
