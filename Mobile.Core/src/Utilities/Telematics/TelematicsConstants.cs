/*
 * Holds the shared telematics session key as a static readonly string.
 */
namespace Mobile.Core.Utilities.Telematics
{
    public class TelematicsConstants
    {
        public TelematicsConstants()
        {
        }

        public static readonly string TelematicsSessionKey = "TelematicsSession";
    }
}
