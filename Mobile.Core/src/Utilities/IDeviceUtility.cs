/*
 * Exposes device facts: battery percentage as a nullable string, and an emulator check.
 */
namespace Mobile.Core.Utilities
{
    public interface IDeviceUtility
    {
        string? GetBatteryPercentage();
        bool IsEmulator();
    }
}
