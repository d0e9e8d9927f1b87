/*
 * Screen orientation choices, from All down to specific landscape directions.
 */
namespace Mobile.Core.Bus
{
    public enum OrientationEventType
    {
        All,
        Portrait,
        Landscape,
        LandscapeRight,
        LandscapeLeft
    }
}
