// Stand-in for Android libraries: Lottie (Com.Airbnb.Lottie), Blurry (JP.Wasabeef.BlurryLib,
// Com.Wasabeef.Blurry) and Transcoder (Com.Otaliastudios.Transcoder.*), only the members the app
// calls. Animations and blur draw nothing; the transcoder copies the video as it is.
namespace Com.Airbnb.Lottie
{
    public class LottieAnimationView : global::AndroidX.AppCompat.Widget.AppCompatImageView
    {
        public LottieAnimationView(global::Android.Content.Context context) : base(context) { }
        public LottieAnimationView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public virtual bool IsAnimating { get; private set; }
        public virtual float Progress { get; set; }
        public virtual int RepeatCount { get; set; }
        public virtual void SetAnimation(int rawRes) { }
        public virtual void SetAnimation(string assetName) { }
        /// <summary>
        /// This only sets the flag: Progress never advances, and IsAnimating stays true until
        /// CancelAnimation, whereas Lottie stops a non-repeating animation at its end.
        /// </summary>
        public virtual void PlayAnimation() => IsAnimating = true;
        public virtual void CancelAnimation() => IsAnimating = false;
    }
}
namespace JP.Wasabeef.BlurryLib
{
    public class Blurry : global::Java.Lang.Object
    {
        public static Composer With(global::Android.Content.Context context) => new();
        public static void Delete(global::Android.Views.ViewGroup target) { }
        public class Composer : global::Java.Lang.Object
        {
            public virtual Composer Radius(int radius) => this;
            public virtual Composer Sampling(int sampling) => this;
            public virtual void Onto(global::Android.Views.ViewGroup target) { }
        }
    }
}
namespace Com.Wasabeef.Blurry
{
    public static class BlurryLibrary { }
}
namespace Com.Otaliastudios.Transcoder.Strategy
{
    public interface ITrackStrategy : global::Android.Runtime.IJavaObject { }
    public class DefaultVideoStrategy : global::Java.Lang.Object, ITrackStrategy
    {
        public class Builder : global::Java.Lang.Object
        {
            public virtual Builder BitRate(long bitRate) => this;
            public virtual Builder FrameRate(int frameRate) => this;
            public virtual DefaultVideoStrategy Build() => new();
        }
    }
}
namespace Com.Otaliastudios.Transcoder.Source
{
    public interface IDataSource : global::Android.Runtime.IJavaObject { }
}
namespace Com.Otaliastudios.Transcoder
{
    public interface ITranscoderListener : global::Android.Runtime.IJavaObject
    {
        void OnTranscodeProgress(double progress);
        void OnTranscodeCompleted(int successCode);
        void OnTranscodeCanceled();
        void OnTranscodeFailed(global::Java.Lang.Throwable exception);
    }
    public class Transcoder : global::Java.Lang.Object
    {
        public const int SuccessTranscoded = 0;
        public static TranscoderOptions.Builder Into(string outPath) => new(outPath);
    }
    public class TranscoderOptions : global::Java.Lang.Object
    {
        /// <summary>Transcode copies the first source to the output on a worker, then reports completion.</summary>
        public class Builder : global::Java.Lang.Object
        {
            readonly string output;
            readonly List<global::Android.Net.Uri> sources = new();
            ITranscoderListener listener;
            internal Builder(string output) { this.output = output; }
            public virtual Builder AddDataSource(global::Android.Content.Context context, global::Android.Net.Uri uri) { sources.Add(uri); return this; }
            public virtual Builder SetVideoTrackStrategy(global::Com.Otaliastudios.Transcoder.Strategy.ITrackStrategy strategy) => this;
            public virtual Builder SetListener(ITranscoderListener listener) { this.listener = listener; return this; }
            public virtual global::Java.Util.Concurrent.IFuture Transcode()
            {
                var job = new Job();
                // The listener is called on this thread-pool thread, whereas the Transcoder
                // library posts its callbacks through a handler, on the main looper by default.
                job.Work = Task.Run(() =>
                {
                    try
                    {
                        File.Copy(sources[0].Path, output, true);
                        if (job.Cancelled) { listener?.OnTranscodeCanceled(); return; }
                        listener?.OnTranscodeProgress(1);
                        listener?.OnTranscodeCompleted(Transcoder.SuccessTranscoded);
                    }
                    catch (Exception e) { listener?.OnTranscodeFailed(new global::Java.Lang.Throwable(e.Message, e)); }
                });
                return job;
            }
            sealed class Job : global::Java.Lang.Object, global::Java.Util.Concurrent.IFuture
            {
                public Task Work;
                public volatile bool Cancelled;
                public bool Cancel(bool mayInterruptIfRunning) { Cancelled = true; return !Work.IsCompleted; }
                public global::Java.Lang.Object Get() { Work.Wait(); return null; }
            }
        }
    }
}
namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : System.Net.Http.HttpClientHandler { }
}
namespace Microsoft.Maui.ApplicationModel
{
    /// <summary>Maui's Android-only Platform: the current activity is the top of the activity stack.</summary>
    public static class Platform
    {
        public static global::Android.Content.Context AppContext => global::Android.App.Application.Context;
        public static global::Android.App.Activity CurrentActivity => global::Android.App.ActivityThread.Current;
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle) { }
        public static void Init(global::Android.App.Application application) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults) { }
    }
}
