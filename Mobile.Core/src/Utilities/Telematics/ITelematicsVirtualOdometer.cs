/*
 * Holds a single readable and writable virtual odometer value as a double.
 */
namespace Mobile.Core.Utilities.Telematics
{
    public interface ITelematicsVirtualOdometer
    {
        double VirtualOdometer { get; set; }
    }
}
