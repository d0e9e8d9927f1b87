/*
 * Event-name constants for analytics, covering appointment time-in and time-out.
 */
namespace Mobile.Core
{
    public static class AnalyticsEvents
    {
        public const string ApptTimeIn = "TimeIn";
        public const string ApptTimeOut = "TimeOut";
    }
}
