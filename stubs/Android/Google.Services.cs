// Stand-in for Google Play services, Guava, Firebase Analytics and ML Kit: Android.Gms.Tasks,
// Android.Gms.Extensions, Google.Common.Util.Concurrent, Firebase.Analytics and
// Xamarin.Google.MLKit.Vision.*, only the members the app calls. Analytics keeps events locally;
// the barcode scanner finds no barcode.
namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener : global::Android.Runtime.IJavaObject { void OnComplete(Task task); }
    public abstract class Task : global::Java.Lang.Object
    {
        public abstract bool IsSuccessful { get; }
        public abstract bool IsCanceled { get; }
        public abstract global::Java.Lang.Exception Exception { get; }
        public abstract global::Java.Lang.Object Result { get; }
        public virtual Task AddOnCompleteListener(IOnCompleteListener listener) { global::Android.OS.MainQueue.Post(() => listener.OnComplete(this)); return this; }
    }
    /// <summary>A task that has already succeeded.</summary>
    public sealed class CompletedTask : Task
    {
        public CompletedTask(global::Java.Lang.Object result) { Result = result; }
        public override bool IsSuccessful => true;
        public override bool IsCanceled => false;
        public override global::Java.Lang.Exception Exception => null;
        public override global::Java.Lang.Object Result { get; }
    }
}
namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        /// <summary>
        /// Returns task.Result immediately without waiting for completion, and a failed or canceled
        /// task does not become a faulted or canceled .NET task, unlike the Play services binding.
        /// </summary>
        public static System.Threading.Tasks.Task<global::Java.Lang.Object> AsAsync(this global::Android.Gms.Tasks.Task task) => System.Threading.Tasks.Task.FromResult(task.Result);
    }
}
namespace Google.Common.Util.Concurrent
{
    public interface IListenableFuture : global::Java.Util.Concurrent.IFuture
    {
        void AddListener(global::Java.Lang.IRunnable listener, global::Java.Util.Concurrent.IExecutor executor);
    }
    /// <summary>A future that is already done.</summary>
    public sealed class DoneFuture : global::Java.Lang.Object, IListenableFuture
    {
        readonly global::Java.Lang.Object value;
        public DoneFuture(global::Java.Lang.Object value) { this.value = value; }
        public void AddListener(global::Java.Lang.IRunnable listener, global::Java.Util.Concurrent.IExecutor executor) => executor.Execute(listener);
        public bool Cancel(bool mayInterruptIfRunning) => false;
        public global::Java.Lang.Object Get() => value;
    }
}
namespace Firebase.Analytics
{
    /// <summary>Logged events stay on the device (Events); nothing is sent.</summary>
    public class FirebaseAnalytics : global::Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new();
        public static readonly List<(string Name, global::Android.OS.Bundle Parameters)> Events = new();
        public static FirebaseAnalytics GetInstance(global::Android.Content.Context context) => instance;
        public virtual void LogEvent(string name, global::Android.OS.Bundle parameters) { lock (Events) Events.Add((name, parameters)); }
        /// <summary>
        /// These three setters ignore their arguments in this stub, so default parameters, the user
        /// id and user properties are not attached to logged events.
        /// </summary>
        public virtual void SetDefaultEventParameters(global::Android.OS.Bundle parameters) { }
        public virtual void SetUserId(string id) { }
        public virtual void SetUserProperty(string name, string value) { }
    }
}
namespace Firebase.Messaging
{
    /// <summary>Play services hand the app's messaging service its device token and the data pushes (the host delivers both).</summary>
    public class FirebaseMessagingService : global::Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
    public class RemoteMessage : global::Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }
        public virtual IDictionary<string, string> Data { get; }
    }
}
namespace Xamarin.Google.MLKit.Vision.Common
{
    public class InputImage : global::Java.Lang.Object
    {
        /// <summary>
        /// The image and rotation are ignored, and every call gives a new empty image.
        /// </summary>
        public static InputImage FromMediaImage(global::Android.Media.Image image, int rotationDegrees) => new();
    }
}
namespace Xamarin.Google.MLKit.Vision.Barcode.Common
{
    public class Barcode : global::Java.Lang.Object
    {
        public const int FormatAllFormats = 0, FormatCode128 = 1, FormatCode39 = 2, FormatCode93 = 4, FormatCodabar = 8, FormatDataMatrix = 16, FormatEan13 = 32, FormatEan8 = 64,
            FormatItf = 128, FormatQrCode = 256, FormatUpcA = 512, FormatUpcE = 1024, FormatPdf417 = 2048, FormatAztec = 4096;
        public const int TypeContactInfo = 1, TypeEmail = 2, TypeIsbn = 3, TypePhone = 4, TypeProduct = 5, TypeSms = 6, TypeText = 7, TypeUrl = 8, TypeWifi = 9,
            TypeGeo = 10, TypeCalendarEvent = 11, TypeDriverLicense = 12;
        public virtual string RawValue { get; init; }
        public virtual string DisplayValue { get; init; }
        public virtual int Format { get; init; }
        public virtual int ValueType { get; init; }
        public virtual global::Android.Graphics.Rect BoundingBox { get; init; }
        public virtual byte[] GetRawBytes() => RawValue == null ? null : System.Text.Encoding.UTF8.GetBytes(RawValue);
    }
}
namespace Xamarin.Google.MLKit.Vision.BarCode
{
    public class BarcodeScannerOptions : global::Java.Lang.Object
    {
        public class Builder : global::Java.Lang.Object
        {
            /// <summary>
            /// The formats are ignored, so the options carry no format filter.
            /// </summary>
            public virtual Builder SetBarcodeFormats(int format, params int[] moreFormats) => this;
            public virtual BarcodeScannerOptions Build() => new();
        }
    }
    public interface IBarcodeScanner : global::Android.Runtime.IJavaObject, IDisposable
    {
        global::Android.Gms.Tasks.Task Process(global::Xamarin.Google.MLKit.Vision.Common.InputImage image);
    }
    public class BarcodeScanning : global::Java.Lang.Object
    {
        public static IBarcodeScanner GetClient(BarcodeScannerOptions options) => new Scanner();
        sealed class Scanner : global::Java.Lang.Object, IBarcodeScanner
        {
            public global::Android.Gms.Tasks.Task Process(global::Xamarin.Google.MLKit.Vision.Common.InputImage image) => new global::Android.Gms.Tasks.CompletedTask(new global::Java.Util.ArrayList());
        }
    }
}
