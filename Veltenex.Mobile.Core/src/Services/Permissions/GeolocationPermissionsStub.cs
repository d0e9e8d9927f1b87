/*
 * Implements the permission utility with fixed answers: location permission is always reported as
 * determined and Bluetooth as not granted, whatever arguments are passed.
 */
using Mobile.Core.Utilities;

namespace Veltenex.Mobile.Core.Services.Permissions;

public class GeolocationPermissionsStub : IPermissionUtility
{

    public bool IsDeterminatedLocationPermission(bool askAuthorization = true, object? locationMgr = null)
    {
        return true;
    }

    public bool IsBluetoothPermissionGranted()
    {
        return false;
    }
}
