/*
 * Carries one location update or one error to observers, tagged with its type. Every constructor
 * chains to the three-argument one and leaves the unused part null.
 */
namespace Mobile.Core.Utilities
{
    public class LocationPositionEvent
    {
        public LocationPositionEventType LocationPositionEventType;

        public LocationPosition LocationPosition;
        public string Error;

        public LocationPositionEvent(LocationPositionEventType lpet, LocationPosition lp, string err)
        {
            LocationPositionEventType = lpet;
            LocationPosition = lp;
            Error = err;
        }

        public LocationPositionEvent(LocationPositionEventType lpet, LocationPosition lp) : this(lpet, lp, null)
        {
        }

        public LocationPositionEvent(LocationPositionEventType lpet, string err) : this(lpet, null, err)
        {
        }

        /// <summary>
        /// A lone position is tagged Location, and a lone message is tagged Error.
        /// </summary>
        public LocationPositionEvent(LocationPosition lp) : this(LocationPositionEventType.Location, lp, null)
        {
        }

        public LocationPositionEvent(string err) : this(LocationPositionEventType.Error, null, err)
        {
        }
    }
}
