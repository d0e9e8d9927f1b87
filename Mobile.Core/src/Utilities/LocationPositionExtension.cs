/*
 * Distance helpers for positions, plus a plausibility check. The check rejects a new fix when its
 * distance from the old one exceeds what the given meters-per-millisecond limit allows in the
 * elapsed time.
 */
namespace Mobile.Core.Utilities
{
    public static class LocationPositionExtension
    {
        public static double? Distance2Location(this LocationPosition position, LocationPosition position2)
        {
            if (position == null || position2 == null)
                return null;

            return GeofenceUtils.DistanceBetween(position.Latitude, position.Longitude, position2.Latitude, position2.Longitude);
        }

        public static double? GetDistanceIfCoordinatesAreValid(this LocationPosition position, LocationPosition oldPosition, double maxDistanceInMetersPerMillisecond)
        {
            if (position == null || oldPosition == null)
                return null;

            var calculatedDistance = Distance2Location(position, oldPosition);

            if (!calculatedDistance.HasValue)
                return null;
            var deltaTime = (position.Timestamp - oldPosition.Timestamp).TotalMilliseconds;

            // Same or earlier timestamps are rejected, so the check needs strictly increasing
            // time.
            if (deltaTime == 0)
                return null;

            if (deltaTime < 0)
                return null;

            // For example, a limit of 0.05 over 2000 ms allows 100 m, so a 120 m jump yields null.
            var maxDistanceAllowed = maxDistanceInMetersPerMillisecond * deltaTime;
            if (!(calculatedDistance <= maxDistanceAllowed))
                return null;

            return calculatedDistance;
        }

        public static bool AreCoordinatesValid(this LocationPosition position, LocationPosition oldPosition, double maxDistanceInMetersPerMillisecond, bool checkIfGpsPosition)
        {
            // position must not be null when checkIfGpsPosition is set.
            if (checkIfGpsPosition && !position.IsGpsPosition)
                return false;


            return position.GetDistanceIfCoordinatesAreValid(oldPosition, maxDistanceInMetersPerMillisecond) != null;
        }
    }
}
