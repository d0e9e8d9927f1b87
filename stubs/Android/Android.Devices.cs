// Stand-in for Android: Android.Hardware.Camera2, Android.Locations, Android.Media, Android.Graphics.Pdf,
// Android.Provider, Android.Speech and Android.Webkit, only the members the app calls. The stand-in
// device has no camera, media decoder, speech recogniser, geocoder or PDF renderer: those accept
// the calls; a location a test sets in LocationManager.TestLocation is reported to listeners.
namespace Android.Hardware.Camera2
{
    public class CameraMetadata : global::Java.Lang.Object { }
    public class CaptureRequest : CameraMetadata
    {
        public static Key ControlAeMode { get; } = new();
        public static Key ControlAeTargetFpsRange { get; } = new();
        public class Key : global::Java.Lang.Object { }
    }
    public enum ControlAEMode { Off = 0, On = 1 }
}
namespace Android.Locations
{
    using Bundle = global::Android.OS.Bundle;
    using Context = global::Android.Content.Context;
    using Locale = global::Java.Util.Locale;
    using Looper = global::Android.OS.Looper;
    using PendingIntent = global::Android.App.PendingIntent;

    public class Location : global::Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public virtual double Latitude { get; set; }
        public virtual double Longitude { get; set; }
        public virtual double Altitude { get; set; }
        public virtual float Accuracy { get; set; }
        public virtual float Speed { get; set; }
        public virtual float Bearing { get; set; }
        public virtual long Time { get; set; }
        public virtual bool HasAccuracy => Accuracy > 0;
    }
    public interface ILocationListener : global::Android.Runtime.IJavaObject
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }
    public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }
    public class LocationRequest : global::Java.Lang.Object { }
    public class LocationManager : global::Java.Lang.Object
    {
        public const string GpsProvider = "gps", NetworkProvider = "network", PassiveProvider = "passive", FusedProvider = "fused";
        /// <summary>Where the stand-in device is; null while it has no fix.</summary>
        public static Location TestLocation { get; set; }
        /// <summary>
        /// The enabledOnly flag is ignored and all four names are listed, while Android lists only
        /// the providers the device has and, when asked, only the enabled ones.
        /// </summary>
        public virtual IList<string> GetProviders(bool enabledOnly) => new List<string> { PassiveProvider, GpsProvider, NetworkProvider, FusedProvider };
        /// <summary>
        /// Every provider reads as enabled, even with location switched off, where Android answers
        /// false for a disabled one.
        /// </summary>
        public virtual bool IsProviderEnabled(string provider) => true;
        public virtual Location GetLastKnownLocation(string provider) => TestLocation;
        /// <summary>A listener hears TestLocation (when set) on the main queue.</summary>
        public virtual void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener, Looper looper)
        {
            // Only one update is sent, of the location set at the time of the call, and minTimeMs,
            // minDistanceM and looper are ignored; Android keeps calling the listener until
            // RemoveUpdates.
            var location = TestLocation;
            if (location != null) global::Android.OS.MainQueue.Post(() => listener.OnLocationChanged(location));
        }
        /// <summary>
        /// Nothing is ever delivered to the pending intent, unlike Android.
        /// </summary>
        public virtual void RequestLocationUpdates(string provider, LocationRequest request, PendingIntent intent) { }
        public virtual void RemoveUpdates(ILocationListener listener) { }
        public virtual void RemoveUpdates(PendingIntent intent) { }
    }
    public class Address : global::Java.Lang.Object
    {
        public Address(Locale locale) { }
        public virtual double Latitude { get; set; }
        public virtual double Longitude { get; set; }
        public virtual string FeatureName { get; set; }
        public virtual string AdminArea { get; set; }
        public virtual string SubAdminArea { get; set; }
        public virtual string Locality { get; set; }
        public virtual string SubLocality { get; set; }
        public virtual string PostalCode { get; set; }
        public virtual string CountryCode { get; set; }
        public virtual string CountryName { get; set; }
        public virtual string Thoroughfare { get; set; }
        public virtual string SubThoroughfare { get; set; }
    }
    /// <summary>No geocoding service: no address is found.</summary>
    public class Geocoder : global::Java.Lang.Object
    {
        public Geocoder(Context context) { }
        public virtual Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults) => Task.FromResult<IList<Address>>(new List<Address>());
    }
}
namespace Android.Media
{
    using Bitmap = global::Android.Graphics.Bitmap;
    using ByteBuffer = global::Java.Nio.ByteBuffer;
    using File = global::Java.IO.File;
    using ImageFormatType = global::Android.Graphics.ImageFormatType;
    using Rect = global::Android.Graphics.Rect;
    using Size = global::Android.Util.Size;
    using ThumbnailKind = global::Android.Provider.ThumbnailKind;

    /// <summary>Reads the orientation a photo's EXIF data gives.</summary>
    public class ExifInterface : global::Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        readonly int orientation;
        public ExifInterface(string filename)
        {
            if (!System.IO.File.Exists(filename)) throw new global::Java.IO.FileNotFoundException(filename);
            using var codec = SkiaSharp.SKCodec.Create(filename);
            orientation = codec == null ? 0 : (int)codec.EncodedOrigin;
        }
        /// <summary>
        /// Only the orientation tag is read; any other tag gives defaultValue, where Android
        /// returns the value stored in the file.
        /// </summary>
        public virtual int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation && orientation > 0 ? orientation : defaultValue;
    }
    public enum Orientation { Undefined = 0, Normal = 1, Rotate180 = 3, Rotate90 = 6, Rotate270 = 8 }
    public abstract class Image : global::Java.Lang.Object
    {
        public virtual Rect CropRect { get; set; }
        public abstract ImageFormatType Format { get; }
        public abstract int Width { get; }
        public abstract int Height { get; }
        public abstract Plane[] GetPlanes();
        public abstract class Plane : global::Java.Lang.Object
        {
            public abstract ByteBuffer Buffer { get; }
            public abstract int PixelStride { get; }
            public abstract int RowStride { get; }
        }
    }
    /// <summary>Reads an MP4 (ISO media) file's headers: duration, the video track's size and frame count, the overall bitrate;
    /// other files cannot be read (no media decoder).</summary>
    public class MediaMetadataRetriever : global::Java.Lang.Object
    {
        readonly Dictionary<MetadataKey, long> values = new();
        public virtual void SetDataSource(global::Android.Content.Context context, global::Android.Net.Uri uri)
        {
            var data = System.IO.File.ReadAllBytes(uri.Path);
            Boxes(data, 0, data.Length, false);
            if (!values.ContainsKey(MetadataKey.Duration) || !values.ContainsKey(MetadataKey.VideoWidth)) throw new global::Java.Lang.RuntimeException("setDataSource failed: no media decoder");
            values[MetadataKey.Bitrate] = values[MetadataKey.Duration] > 0 ? data.Length * 8000L / values[MetadataKey.Duration] : 0;
        }
        void Boxes(byte[] d, int start, int end, bool video)
        {
            long U(int at, int n) { long v = 0; for (var i = 0; i < n; i++) v = v << 8 | d[at + i]; return v; }
            for (int at = start, size; at + 8 <= end; at += size)
            {
                size = (int)U(at, 4);
                if (size < 8 || at + size > end) return;
                var type = System.Text.Encoding.ASCII.GetString(d, at + 4, 4);
                int body = at + 8, v1 = d[body] == 1 ? 1 : 0;
                if (type is "moov" or "mdia" or "minf" or "stbl") Boxes(d, body, at + size, video);
                else if (type == "trak") Boxes(d, body, at + size, System.Text.Encoding.ASCII.GetString(d, body, size - 8).Contains("vide"));
                else if (type == "mvhd") values[MetadataKey.Duration] = U(body + 16 + v1 * 8, 4 + v1 * 4) * 1000 / Math.Max(1, U(body + 12 + v1 * 8, 4));
                else if (type == "tkhd" && video) (values[MetadataKey.VideoWidth], values[MetadataKey.VideoHeight]) = (U(body + 76 + v1 * 12, 2), U(body + 80 + v1 * 12, 2));
                else if (type == "stsz" && video) values[MetadataKey.VideoFrameCount] = U(body + 8, 4);
            }
        }
        public virtual string ExtractMetadata(MetadataKey keyCode) => values.TryGetValue(keyCode, out var v) ? v.ToString() : null;
        public virtual void Release() { }
    }
    public enum MetadataKey { Duration = 9, VideoWidth = 18, VideoHeight = 19, Bitrate = 20, VideoFrameCount = 32 }
    /// <summary>Image thumbnails are the scaled picture; videos give none.</summary>
    public class ThumbnailUtils : global::Java.Lang.Object
    {
        /// <summary>
        /// The kind is ignored: MicroKind also gives a picture up to 512 by 384, where Android
        /// makes it 96 by 96.
        /// </summary>
        public static Bitmap CreateImageThumbnail(string filePath, ThumbnailKind kind) => Scaled(global::Android.Graphics.BitmapFactory.DecodeFile(filePath), 512, 384);
        public static Bitmap CreateImageThumbnail(File file, Size size, global::Android.OS.CancellationSignal signal) =>
            Scaled(global::Android.Graphics.BitmapFactory.DecodeFile(file.AbsolutePath) ?? throw new global::Java.IO.IOException("Cannot decode " + file), size.Width, size.Height);
        public static Bitmap CreateVideoThumbnail(string filePath, ThumbnailKind kind) => null;
        public static Bitmap CreateVideoThumbnail(File file, Size size, global::Android.OS.CancellationSignal signal) => throw new global::Java.IO.IOException("No video decoder");
        static Bitmap Scaled(Bitmap b, int width, int height)
        {
            if (b == null) return null;
            var scale = Math.Min(1f, Math.Min((float)width / b.Width, (float)height / b.Height));
            return Bitmap.CreateScaledBitmap(b, Math.Max(1, (int)(b.Width * scale)), Math.Max(1, (int)(b.Height * scale)), true);
        }
    }
}
namespace Android.Graphics.Pdf
{
    /// <summary>No PDF renderer: pages render as nothing (the bitmap is left as it is).</summary>
    public class PdfRenderer : global::Java.Lang.Object
    {
        /// <summary>
        /// The input is not read, so a file that is not a PDF is accepted, unlike Android, which
        /// throws an IOException for it.
        /// </summary>
        public PdfRenderer(global::Android.OS.ParcelFileDescriptor input) { }
        /// <summary>
        /// Every document reports one page, whatever it holds.
        /// </summary>
        public virtual int PageCount => 1;
        public virtual Page OpenPage(int index) => new();
        public virtual void Close() { }
        public class Page : global::Java.Lang.Object
        {
            public virtual void Render(Bitmap destination, Rect destClip, Matrix transform, PdfRenderMode renderMode) { }
            public virtual void Close() { }
        }
    }
    public enum PdfRenderMode { ForDisplay = 1, ForPrint = 2 }
}
namespace Android.Provider
{
    using ContentResolver = global::Android.Content.ContentResolver;

    public interface IOpenableColumns
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }
    public enum ThumbnailKind { MiniKind = 1, MicroKind = 3 }
    public class NameValueTable : global::Java.Lang.Object { }
    public sealed class Settings : global::Java.Lang.Object
    {
        public sealed class Secure : NameValueTable
        {
            public const string AndroidId = "android_id";
            /// <summary>The stand-in device's id comes from the machine's name.</summary>
            public static string GetString(ContentResolver resolver, string name) =>
                name == AndroidId ? Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName)))[..16].ToLowerInvariant() : null;
        }
    }
    public sealed class ContactsContract : global::Java.Lang.Object
    {
        public sealed class CommonDataKinds : global::Java.Lang.Object { }
    }
}
namespace Android.Speech
{
    public class RecognizerIntent : global::Java.Lang.Object
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
        public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
        public const string ExtraPrompt = "android.speech.extra.PROMPT";
        public const string ExtraResults = "android.speech.extra.RESULTS";
        public const string LanguageModelFreeForm = "free_form";
    }
}
namespace Android.Sax
{
    public class RootElement : global::Java.Lang.Object { }
}
namespace Android.Webkit
{
    using Context = global::Android.Content.Context;
    using IAttributeSet = global::Android.Util.IAttributeSet;
    using global::Android.Widget;
    using System.Text.RegularExpressions;

    public class MimeTypeMap : global::Java.Lang.Object
    {
        static readonly Dictionary<string, string> types = new()
        {
            ["pdf"] = "application/pdf", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif",
            ["webp"] = "image/webp", ["heic"] = "image/heic", ["bmp"] = "image/bmp", ["mp4"] = "video/mp4", ["3gp"] = "video/3gpp",
            ["mov"] = "video/quicktime", ["txt"] = "text/plain", ["csv"] = "text/csv", ["html"] = "text/html", ["xml"] = "text/xml",
            ["zip"] = "application/zip", ["doc"] = "application/msword", ["xls"] = "application/vnd.ms-excel",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
        };
        public static MimeTypeMap Singleton { get; } = new();
        public static string GetFileExtensionFromUrl(string url) => System.IO.Path.GetExtension(url?.Split('?', '#')[0] ?? "").TrimStart('.').ToLowerInvariant();
        /// <summary>
        /// Only the extensions in the table are known; any other gives null, though Android maps
        /// many more.
        /// </summary>
        public virtual string GetMimeTypeFromExtension(string extension) => extension != null && types.TryGetValue(extension.ToLowerInvariant(), out var t) ? t : null;
        public virtual bool HasExtension(string extension) => GetMimeTypeFromExtension(extension) != null;
    }
    public class WebSettings : global::Java.Lang.Object
    {
        public virtual bool JavaScriptEnabled { get; set; }
        public virtual bool DomStorageEnabled { get; set; }
        public virtual bool LoadsImagesAutomatically { get; set; } = true;
    }
    /// <summary>A web view without a browser engine: an http(s) page is fetched and shown as plain views (its texts, its form's
    /// fields as text fields and its button, each tagged with its element's id); the button posts the form and a Refresh header
    /// loads the address it names, as a browser does; scripts do not run. Every page is reported started and finished to the
    /// client; a later load goes to its ShouldOverrideUrlLoading first.</summary>
    public class WebView : AbsoluteLayout
    {
        static readonly System.Net.Http.HttpClient Http = new();
        WebViewClient client = new();
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual WebSettings Settings { get; } = new();
        public virtual string Url { get; private set; }
        public virtual void SetWebViewClient(WebViewClient client) => this.client = client ?? new WebViewClient();
        public virtual void LoadUrl(string url) => Load(url, null);
        void Load(string url, System.Net.Http.HttpContent form) => global::Android.OS.MainQueue.Post(() =>
        {
            // Android does not ask ShouldOverrideUrlLoading about loads the app starts with
            // LoadUrl, nor about POSTs; here every load after the first is offered to it,
            // including form posts and Refresh redirects.
            if (Url != null && client.ShouldOverrideUrlLoading(this, url)) return;
            Url = url;
            client.OnPageStarted(this, url, null);
            if (!url.StartsWith("http")) { client.OnPageFinished(this, url); return; }
            Task.Run(async () =>
            {
                try
                {
                    using var answer = form == null ? await Http.GetAsync(url) : await Http.PostAsync(url, form);
                    var (landed, html) = (answer.RequestMessage.RequestUri.ToString(), await answer.Content.ReadAsStringAsync());
                    var refresh = answer.Headers.TryGetValues("Refresh", out var values) ? values.First() : null;
                    global::Android.OS.MainQueue.Post(() => Show(landed, html, refresh));
                }
                catch (System.Net.Http.HttpRequestException e) { global::Android.OS.MainQueue.Post(() => Show(url, "<p>Web page not available: " + e.Message + "</p>", null)); }
            });
        });
        void Show(string url, string html, string refresh)
        {
            Url = url;
            RemoveAllViews();
            var fields = new List<(string Name, TextView Field)>();
            string id = null, action = "", method = "get";
            Button button = null;
            static string Attr(string attrs, string name) => Regex.Match(attrs, $@"\b{name}=""([^""]*)""") is { Success: true } m ? System.Net.WebUtility.HtmlDecode(m.Groups[1].Value) : null;
            var body = Regex.Replace(html, @"<(head|script|style)\b.*?</\1>|<![^>]*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            foreach (Match m in Regex.Matches(body, @"<(/?)(\w+)([^>]*)>|([^<]+)"))
            {
                var (tag, attrs) = (m.Groups[2].Value.ToLowerInvariant(), m.Groups[3].Value);
                if (m.Groups[4].Success && System.Net.WebUtility.HtmlDecode(m.Groups[4].Value).Trim() is { Length: > 0 } text)
                {
                    if (button != null) button.Text = text;
                    else AddView(new TextView(Context) { Text = text, Tag = id == null ? null : new global::Java.Lang.String(id) });
                }
                else if (m.Groups[1].Value == "/") { id = null; if (tag == "button") button = null; }
                else if (tag == "form") (action, method) = (Attr(attrs, "action") ?? "", Attr(attrs, "method") ?? "get");
                else if (tag == "input")
                {
                    var field = new EditText(Context) { Text = Attr(attrs, "value") ?? "", Hint = Attr(attrs, "name"), Tag = new global::Java.Lang.String(Attr(attrs, "id") ?? Attr(attrs, "name")) };
                    fields.Add((Attr(attrs, "name"), field));
                    if (Attr(attrs, "type") != "hidden") AddView(field);
                }
                else if (tag == "button")
                {
                    AddView(button = new Button(Context) { Tag = new global::Java.Lang.String(Attr(attrs, "id") ?? "button") });
                    button.Click += (_, _) =>
                    {
                        var target = new Uri(new Uri(Url), action).ToString();
                        var values = fields.Where(f => f.Name != null).Select(f => new KeyValuePair<string, string>(f.Name, f.Field.Text));
                        if (method.Equals("post", StringComparison.OrdinalIgnoreCase)) Load(target, new System.Net.Http.FormUrlEncodedContent(values));
                        else Load(target.Split('?')[0] + "?" + string.Join("&", values.Select(v => v.Key + "=" + Uri.EscapeDataString(v.Value))), null);
                    };
                }
                else id = Attr(attrs, "id");
            }
            client.OnPageFinished(this, url);
            if (refresh != null && Regex.Match(refresh, @"url=(.+)$", RegexOptions.IgnoreCase) is { Success: true } next)
                Load(new Uri(new Uri(url), next.Groups[1].Value.Trim()).ToString(), null);
        }
        /// <summary>
        /// The data is dropped and baseUrl is loaded instead, whereas Android shows the given data
        /// with baseUrl only as its base address.
        /// </summary>
        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => LoadUrl(baseUrl ?? "about:blank");
        /// <summary>
        /// An empty body: a page already being fetched still loads and is shown.
        /// </summary>
        public virtual void StopLoading() { }
        /// <summary>
        /// Always false, as no history is kept; Android answers true once there is a page to go
        /// back to.
        /// </summary>
        public virtual bool CanGoBack() => false;
    }
    public class WebViewClient : global::Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, global::Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }
}
