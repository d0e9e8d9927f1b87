/*
 * Geofence values, from GEOFENCE_NULL at zero through GEOFENCE_TERMINATE at four.
 */
namespace Mobile.Core.Utilities
{
    public enum GeofenceValue
    {
        GEOFENCE_NULL = 0,
        GEOFENCE_ENTER = 1,
        GEOFENCE_DWELL = 2,
        GEOFENCE_EXIT = 3,
        GEOFENCE_TERMINATE = 4
    }
}
