/*
 * Copies each reported torch state into BarcodeUtility.TorchOn. Its setter then calls HandleTorch,
 * which changes nothing when the camera already matches.
 */
using AndroidX.Lifecycle;

namespace Mobile.Core.Common.Droid.Utility.BarcodeScanning;

public class TorchStateObserver(BarcodeUtility utility) : Java.Lang.Object, IObserver
{
    private readonly BarcodeUtility _utility = utility;

    public void OnChanged(Java.Lang.Object? state)
    {
        _utility.TorchOn = (int)state == (int)AndroidX.Camera.Core.TorchState.On;
    }
}
