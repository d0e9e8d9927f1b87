// Stand-in for the PSPDFKit PDF SDK: PSPDFKit (licence), PSPDFKit.Configuration.*, only the members the app calls.
namespace PSPDFKit
{
    /// <summary>The SDK's licence check. The stand-in refuses every key, as the SDK does with a key that is not valid for the app.</summary>
    public static class PSPDFKitGlobal
    {
        public static void Initialize(global::Android.Content.Context context, string licenseKey) =>
            throw new InvalidLicenseException("The PSPDFKit licence key is not valid for this application.");
        /// <summary>
        /// This does nothing here. The SDK clears its caches, including the disk cache when asked.
        /// </summary>
        public static void ClearCaches(global::Android.Content.Context context, bool clearDiskCache) { }
    }
    public class InvalidLicenseException : global::Java.Lang.RuntimeException
    {
        public InvalidLicenseException(string message) : base(message) { }
    }
}
namespace PSPDFKit.Configuration
{
    using PageFitMode = global::PSPDFKit.Configuration.Page.PageFitMode;
    using PageScrollDirection = global::PSPDFKit.Configuration.Page.PageScrollDirection;
    using PageScrollMode = global::PSPDFKit.Configuration.Page.PageScrollMode;

    public class PdfConfiguration : global::Java.Lang.Object
    {
        public PageFitMode FitMode { get; private set; }
        public PageScrollDirection ScrollDirection { get; private set; }
        public PageScrollMode ScrollMode { get; private set; }
        public bool ScrollbarsEnabled { get; private set; }
        public bool SignHereOverlayShown { get; private set; }
        public class Builder : global::Java.Lang.Object
        {
            readonly PdfConfiguration configuration = new();
            public virtual Builder FitMode(PageFitMode mode) { configuration.FitMode = mode; return this; }
            public virtual Builder ScrollDirection(PageScrollDirection direction) { configuration.ScrollDirection = direction; return this; }
            public virtual Builder ScrollMode(PageScrollMode mode) { configuration.ScrollMode = mode; return this; }
            public virtual Builder ScrollbarsEnabled(bool enabled) { configuration.ScrollbarsEnabled = enabled; return this; }
            public virtual Builder ShowSignHereOverlay(bool show) { configuration.SignHereOverlayShown = show; return this; }
            /// <summary>
            /// Build hands out the builder's single instance, so setter calls made after Build also
            /// change configurations already built. The SDK's Build makes a new configuration each
            /// time.
            /// </summary>
            public virtual PdfConfiguration Build() => configuration;
        }
    }
}
namespace PSPDFKit.Configuration.Page
{
    public sealed class PageFitMode { public static PageFitMode FitToWidth { get; } = new(); public static PageFitMode FitToScreen { get; } = new(); }
    public sealed class PageScrollDirection { public static PageScrollDirection Vertical { get; } = new(); public static PageScrollDirection Horizontal { get; } = new(); }
    public sealed class PageScrollMode { public static PageScrollMode Continuous { get; } = new(); public static PageScrollMode PerPage { get; } = new(); }
}
namespace PSPDFKit.Configuration.Activity
{
    public sealed class UserInterfaceViewMode { }
}
namespace PSPDFKit.Profiling
{
    public static class Profiler { }
}
