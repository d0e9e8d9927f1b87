/*
 * Lists camera facing choices and capture quality levels, ordered from lowest to highest.
 */
namespace Mobile.Core.Utilities.BarcodeScanning;

public enum CameraFacing
{
    Back,
    Front
}

public enum CaptureQuality
{
    Lowest,
    Low,
    Medium,
    High,
    Highest
}
