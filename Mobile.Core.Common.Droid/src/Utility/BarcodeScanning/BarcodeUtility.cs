/*
 * Runs a CameraX barcode scanner inside a PreviewView. The constructor requests the camera
 * provider, and when it is ready CameraCallback builds a preview and an analysis use case and
 * binds them to the context's lifecycle. Frames are analysed on a single background thread by
 * BarcodeAnalyzer, which reports through TriggerOnDetected; that raises OnDetected on the main
 * thread and completes ScanningResult. Torch and camera-facing changes are applied immediately,
 * and every rebind restarts a refocus loop. Dispose turns the torch off, stops the executor and
 * unbinds the camera. Note that Exception here means Java.Lang.Exception, so the catch blocks that
 * name it only catch Java exceptions.
 */
using Android.Content;
using Android.Graphics;
using Android.Hardware.Camera2;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Camera.Camera2.InterOp;
using AndroidX.Camera.Core;
using AndroidX.Camera.Lifecycle;
using AndroidX.Camera.View;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using Google.Common.Util.Concurrent;
using Java.Util.Concurrent;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Utilities.BarcodeScanning;
using Exception = Java.Lang.Exception;

namespace Mobile.Core.Common.Droid.Utility.BarcodeScanning;

public class BarcodeUtility : IDisposable
{
    private readonly Context _context;
    private readonly PreviewView _control;
    private readonly CaptureQuality _captureQuality;
    private bool _isDisposed;
    private IListenableFuture? _cameraFuture;
    /// <summary>
    /// Single-thread executor, so frames are analysed one at a time.
    /// </summary>
    private IExecutorService? _cameraExecutor;
    private ICamera? _camera;
    private bool _torchOn;
    private CameraFacing _cameraFacing;
    /// <summary>
    /// Increments with each refocus loop; a loop whose number is no longer current exits.
    /// </summary>
    private int _autoFocusGeneration;

    #region PROPERTIES

    public bool VibrationOnDetected { get; set; }
    public float? RequestedFPS { get; set; }
    public int ScanInterval { get; set; }
    public bool IsScanning { get; set; }
    public bool ReturnBarcodeImage { get; set; }

    /// <summary>
    /// The setter applies the torch at once. Before a camera is bound nothing happens, and the
    /// value is applied after the next bind.
    /// </summary>
    public bool TorchOn
    {
        get => _torchOn;
        set
        {
            _torchOn = value;
            HandleTorch();
        }
    }

    /// <summary>
    /// Setting the facing rebinds the whole camera pipeline. After Dispose the callback returns
    /// without doing anything.
    /// </summary>
    public CameraFacing CameraFacing
    {
        get => _cameraFacing;
        set
        {
            _cameraFacing = value;
            CameraCallback();
        }
    }

    /// <summary>
    /// Completed only by the first detection, because TrySetResult ignores later results.
    /// </summary>
    public TaskCompletionSource<string?> ScanningResult { get; }

    #endregion

    #region EVENTS

    public event EventHandler<OnDetectedEventArg>? OnDetected;

    #endregion

    #region CONSTRUCTOR

    public BarcodeUtility(Context context, PreviewView control, CaptureQuality captureQuality = CaptureQuality.High)
    {
        _context = context;
        _control = control;
        _captureQuality = captureQuality;
        _cameraExecutor = Executors.NewSingleThreadExecutor();
        _cameraFuture = ProcessCameraProvider.GetInstance(context);
        ScanningResult = new TaskCompletionSource<string?>();
        // CameraCallback runs on the main thread once the provider future completes.
        _cameraFuture.AddListener(new Java.Lang.Runnable(CameraCallback), ContextCompat.GetMainExecutor(_context));
    }

    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Every call raises OnDetected with all results and the central one, but only the first call
    /// sets ScanningResult.
    /// </summary>
    public void TriggerOnDetected(List<BarcodeResult>? barCodeResults, byte[] imageData, int imageWidth, int imageHeight)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            var centralBarcodeResult = BarcodeResult.GetCentralBarcode(barCodeResults, imageWidth, imageHeight);
            OnDetected?.Invoke(this,
                new OnDetectedEventArg
                {
                    BarcodeResults = barCodeResults,
                    CentralBarcodeResult = centralBarcodeResult,
                    ImageData = imageData
                });
            ScanningResult.TrySetResult(centralBarcodeResult.DisplayValue);
        });
    }

    #endregion

    #region PRIVATE METHODS

    private void CameraCallback()
    {
        if (_isDisposed) return;
        // Get blocks until the provider is available; when called from the future's listener it is
        // already done.
        if (_cameraFuture!.Get() is not ProcessCameraProvider cameraProvider) return;

        var preview = new Preview.Builder().Build();
        preview.SetSurfaceProvider(_control.SurfaceProvider);

        var imageAnalysis = new ImageAnalysis.Builder();
        // Fixing the AE target range to one value pins the frame rate, for example 30 gives the
        // range [30,30]. Auto-exposure stays on so the range is honoured.
        if (RequestedFPS != null)
        {
            // Frame rate of the preview:
            new Camera2Interop.Extender(imageAnalysis)
                .SetCaptureRequestOption(CaptureRequest.ControlAeMode,
                    (int)ControlAEMode.On) // keep auto-exposure on
                .SetCaptureRequestOption(CaptureRequest.ControlAeTargetFpsRange,
                    new Android.Util.Range(Java.Lang.Integer.ValueOf((int)RequestedFPS),
                        Java.Lang.Integer.ValueOf((int)RequestedFPS)));
        }

        // KeepOnlyLatest drops frames that arrive while the analyser is busy, so analysis sees the
        // newest frame.
        var analyzer = imageAnalysis
            .SetBackpressureStrategy(
                ImageAnalysis.StrategyKeepOnlyLatest)
            .SetTargetResolution(TargetResolution())
            .Build();

        analyzer.SetAnalyzer(_cameraExecutor!, new BarcodeAnalyzer(this));
        // A NotSupportedException from SelectCamera is thrown outside the try and leaves this
        // method.
        var cameraSelector = SelectCamera(cameraProvider);
        try
        {
            // Unbinding first makes a rebind after a facing change replace the earlier use cases.
            cameraProvider.UnbindAll();

            // The owner is the context itself or, one level down, the base context of a
            // ContextWrapper. The Java exception thrown here is caught and only logged.
            var lifecycleOwner = _context as ILifecycleOwner;
            if (lifecycleOwner == null)
                lifecycleOwner = (_context as ContextWrapper)?.BaseContext as ILifecycleOwner;
            if (lifecycleOwner == null)
                throw new Exception("Unable to find lifecycle owner");

            _camera = cameraProvider.BindToLifecycle(lifecycleOwner, cameraSelector, preview, analyzer);

            // The torch state belongs to the old camera, so it is reapplied to the new one.
            HandleTorch();
            // Each bind starts a new focus loop, which ends the previous one.
            HandleAutoFoucs();
        }
        catch (Exception ex)
        {
            Log.Debug("CameraCallback", "Use case binding failed", ex);
        }
    }

    private CameraSelector SelectCamera(ProcessCameraProvider cameraProvider)
    {
        if (CameraFacing == CameraFacing.Front)
        {
            if (cameraProvider.HasCamera(CameraSelector.DefaultFrontCamera))
                return CameraSelector.DefaultFrontCamera;

            throw new NotSupportedException("Front camera is not supported in this device");
        }

        if (cameraProvider.HasCamera(CameraSelector.DefaultBackCamera))
            return CameraSelector.DefaultBackCamera;

        throw new NotSupportedException("Back camera is not supported in this device");
    }

    /// <summary>
    /// Sizes are requested as width by height; any other quality value throws.
    /// </summary>
    private Size TargetResolution()
    {
        return _captureQuality switch
        {
            CaptureQuality.Lowest => new Size(352, 288),
            CaptureQuality.Low => new Size(640, 480),
            CaptureQuality.Medium => new Size(1280, 720),
            CaptureQuality.High => new Size(1920, 1080),
            CaptureQuality.Highest => new Size(3840, 2160),
            _ => throw new ArgumentOutOfRangeException(nameof(CaptureQuality))
        };
    }

    /// <summary>
    /// Every 3 s it refocuses on the centre of the preview. AF uses a point of 1/6 of the view and
    /// AE one 1.5 times larger. Errors are swallowed; the loop ends after Dispose or when a newer one starts.
    /// </summary>
    public async void HandleAutoFoucs()
    {
        // Example: two binds give generations 1 and 2. When loop 1 next wakes it sees 2, not 1,
        // and returns, leaving one active loop.
        var generation = ++_autoFocusGeneration;
        while (true)
        {
            try
            {
                await Task.Delay(3000);
                if (_isDisposed || generation != _autoFocusGeneration) return;
                // Without a camera the loop keeps waiting instead of ending.
                if (_camera == null) continue;
                if (_control == null) continue;

                var x = _control.GetX() + _control.Width / 2f;
                var y = _control.GetY() + _control.Height / 2f;
                var factory = _control.MeteringPointFactory;
                var radius = 1f / 6f;
                var outerRadius = radius * 1.5f;

                var innerPoint = factory.CreatePoint(x, y, radius);
                var outerPoint = factory.CreatePoint(x, y, outerRadius);

                _camera.CameraControl.StartFocusAndMetering(
                    new FocusMeteringAction.Builder(innerPoint, FocusMeteringAction.FlagAf)
                        .AddPoint(outerPoint, FocusMeteringAction.FlagAe)
                        .Build()
                );
            }
            catch
            {
            }
        }
    }

    private void HandleTorch()
    {
        // EnableTorch is called only when the wanted state differs from the camera's current
        // state, and never on devices without a flash unit.
        if (_camera == null || !_camera.CameraInfo.HasFlashUnit) return;
        if (TorchOn && IsTorchOn())
            return;
        if (!TorchOn && !IsTorchOn())
            return;
        _camera.CameraControl.EnableTorch(TorchOn);
    }

    private bool IsTorchOn()
    {
        if (_camera == null || !_camera.CameraInfo.HasFlashUnit) return false;
        return (int)_camera.CameraInfo.TorchState?.Value == (int)TorchState.On;
    }

    /// <summary>
    /// Used during Dispose; it switches the light off without changing the TorchOn value.
    /// </summary>
    private void DisableTorchIfNeeded()
    {
        if (_camera == null || !_camera.CameraInfo.HasFlashUnit ||
            (int)_camera.CameraInfo.TorchState?.Value != (int)TorchState.On) return;
        _camera.CameraControl.EnableTorch(false);
    }

    #endregion

    #region DISPOSE

    public void Dispose()
    {
        if (_isDisposed) return;

        // The torch is turned off first, while the camera is still bound.
        DisableTorchIfNeeded();

        _cameraExecutor?.Shutdown();
        _cameraExecutor?.Dispose();
        _cameraExecutor = null;

        ClearCameraProvider();

        _cameraFuture?.Cancel(true);
        _cameraFuture?.Dispose();
        _cameraFuture = null;

        // The flag is set last. Until then CameraCallback can still run, and refocus loops stop on
        // their next wake.
        _isDisposed = true;
    }

    private void ClearCameraProvider()
    {
        try
        {
            // Get blocks until the provider is available. Only Java exceptions are logged here;
            // others propagate out of Dispose.
            if (_cameraFuture!.Get() is not ProcessCameraProvider cameraProvider)
                return;

            cameraProvider.UnbindAll();
            cameraProvider.Dispose();
        }
        catch (Exception ex)
        {
            Log.Debug("BarcodeUtility-ClearCameraProvider", ex.ToString());
        }
    }

    #endregion
}
