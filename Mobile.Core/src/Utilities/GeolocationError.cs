/*
 * Geolocation failure reasons: position unavailable or unauthorized.
 */
namespace Mobile.Core.Utilities
{
    public enum GeolocationError
    {
        PositionUnavailable = 0,
        Unauthorized = 1
    }
}
