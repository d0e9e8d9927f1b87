/*
 * Answers two permission questions, location and Bluetooth, as booleans.
 */
namespace Mobile.Core.Utilities
{
    public interface IPermissionUtility
    {
        bool IsDeterminatedLocationPermission(bool askAuthorization = true, object locationMgr = null);
        bool IsBluetoothPermissionGranted();
    }
}
