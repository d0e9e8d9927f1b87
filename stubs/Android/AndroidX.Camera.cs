// Stand-in for AndroidX CameraX: AndroidX.Camera.*, only the members the app calls. The stand-in
// device has no camera: providers report none, and bound use cases never deliver a frame.
namespace AndroidX.Camera.Core
{
    using IExecutor = global::Java.Util.Concurrent.IExecutor;
    using IListenableFuture = global::Google.Common.Util.Concurrent.IListenableFuture;
    using Object = global::Java.Lang.Object;

    /// <summary>
    /// Builders and extenders here accept every option and drop it, so built use cases, focus
    /// actions and capture settings carry none of the values passed in.
    /// </summary>
    public class CameraSelector : Object
    {
        public static CameraSelector DefaultBackCamera { get; } = new();
        public static CameraSelector DefaultFrontCamera { get; } = new();
    }
    public class UseCase : Object { }
    public class MeteringPoint : Object { }
    public abstract class MeteringPointFactory : Object
    {
        /// <summary>
        /// Ignores x, y and size, and the returned point holds none of them.
        /// </summary>
        public virtual MeteringPoint CreatePoint(float x, float y, float size) => new();
    }
    public class FocusMeteringAction : Object
    {
        public const int FlagAf = 1, FlagAe = 2, FlagAwb = 4;
        public class Builder : Object
        {
            public Builder(MeteringPoint point, int meteringMode) { }
            public virtual Builder AddPoint(MeteringPoint point, int meteringMode) => this;
            public virtual FocusMeteringAction Build() => new();
        }
    }
    public interface ICamera : global::Android.Runtime.IJavaObject
    {
        ICameraControl CameraControl { get; }
        ICameraInfo CameraInfo { get; }
    }
    public interface ICameraControl : global::Android.Runtime.IJavaObject
    {
        IListenableFuture EnableTorch(bool torch);
        IListenableFuture StartFocusAndMetering(FocusMeteringAction action);
    }
    public interface ICameraInfo : global::Android.Runtime.IJavaObject
    {
        bool HasFlashUnit { get; }
        global::AndroidX.Lifecycle.LiveData TorchState { get; }
    }
    public interface IImageInfo : global::Android.Runtime.IJavaObject { int RotationDegrees { get; } }
    public interface IImageProxy : global::Android.Runtime.IJavaObject, IDisposable
    {
        global::Android.Media.Image Image { get; }
        IImageInfo ImageInfo { get; }
        void Close();
    }
    public class TorchState : Object { public const int Off = 0, On = 1; }
    public class ImageAnalysis : UseCase
    {
        public const int StrategyKeepOnlyLatest = 0;
        public virtual void SetAnalyzer(IExecutor executor, IAnalyzer analyzer) { }
        public virtual void ClearAnalyzer() { }
        public interface IAnalyzer : global::Android.Runtime.IJavaObject { void Analyze(IImageProxy image); }
        public class Builder : Object, global::AndroidX.Camera.Core.IExtendableBuilder
        {
            public virtual Builder SetBackpressureStrategy(int strategy) => this;
            public virtual Builder SetTargetResolution(global::Android.Util.Size resolution) => this;
            public virtual ImageAnalysis Build() => new();
        }
    }
    public class Preview : UseCase
    {
        public virtual void SetSurfaceProvider(IExecutor executor, ISurfaceProvider provider) { }
        public virtual void SetSurfaceProvider(ISurfaceProvider provider) { }
        public interface ISurfaceProvider : global::Android.Runtime.IJavaObject { }
        public class Builder : Object, global::AndroidX.Camera.Core.IExtendableBuilder
        {
            public virtual Preview Build() => new();
        }
    }
    public interface IExtendableBuilder : global::Android.Runtime.IJavaObject { }
}
namespace AndroidX.Camera.Camera2.InterOp
{
    public class Camera2Interop : global::Java.Lang.Object
    {
        public class Extender : global::Java.Lang.Object
        {
            public Extender(global::AndroidX.Camera.Core.IExtendableBuilder baseBuilder) { }
            public virtual Extender SetCaptureRequestOption(global::Android.Hardware.Camera2.CaptureRequest.Key key, global::Java.Lang.Object value) => this;
        }
    }
}
namespace AndroidX.Camera.Lifecycle
{
    using CameraSelector = global::AndroidX.Camera.Core.CameraSelector;
    using Context = global::Android.Content.Context;
    using IListenableFuture = global::Google.Common.Util.Concurrent.IListenableFuture;

    public class ProcessCameraProvider : global::Java.Lang.Object
    {
        public static IListenableFuture GetInstance(Context context) => new global::Google.Common.Util.Concurrent.DoneFuture(new ProcessCameraProvider());
        public virtual bool HasCamera(CameraSelector cameraSelector) => false;
        public virtual global::AndroidX.Camera.Core.ICamera BindToLifecycle(global::AndroidX.Lifecycle.ILifecycleOwner owner, CameraSelector selector, params global::AndroidX.Camera.Core.UseCase[] useCases) =>
            throw new global::Java.Lang.IllegalArgumentException("Provided camera selector unable to resolve a camera for the given use case");
        public virtual void UnbindAll() { }
    }
}
namespace AndroidX.Camera.View
{
    public class PreviewView : global::Android.Widget.FrameLayout
    {
        public PreviewView(global::Android.Content.Context context) : base(context) { }
        public PreviewView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Null here, while AndroidX's PreviewView always gives a surface provider, so passing it
        /// to Preview hands over a null provider in this stub.
        /// </summary>
        public virtual global::AndroidX.Camera.Core.Preview.ISurfaceProvider SurfaceProvider => null;
        public virtual global::AndroidX.Camera.Core.MeteringPointFactory MeteringPointFactory { get; } = new Factory();
        sealed class Factory : global::AndroidX.Camera.Core.MeteringPointFactory { }
    }
}
