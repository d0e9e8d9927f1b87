namespace Mobile.Core.Utilities
{
    /// <summary>
    /// A stop on the worker's route, as the geofence logic sees it.
    /// </summary>
    public class Step
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int AutoTimeInSec { get; set; }
        public int ServiceTimeSec { get; set; }
        public bool HaveStatus { get; set; }

        public bool IsSameStep(Step step) => step != null && step.Latitude == Latitude && step.Longitude == Longitude;
    }
}
