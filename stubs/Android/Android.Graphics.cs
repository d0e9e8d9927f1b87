// Stand-in for Android: Android.Graphics, only the members the app calls. Bitmaps, canvases and
// paints do their work with SkiaSharp (as Android itself draws with Skia).
namespace Android.Graphics;

using SkiaSharp;
using Object = global::Java.Lang.Object;

/// <summary>
/// Bitmaps, canvases, paints and matrices wrap SkiaSharp objects held in their Native members, so
/// drawing happens in Skia. Some options are stored or ignored rather than applied. Canvas.DrawText
/// ignores the stored TextAlign. Paint.SetTypeface and Paint.SetColorFilter apply nothing, and the
/// PorterDuffColorFilter constructor keeps nothing.
/// </summary>
public sealed class Bitmap : Object
{
    internal SKBitmap Native;
    internal Bitmap(SKBitmap native) { Native = native; }
    public int Width => Native.Width;
    public int Height => Native.Height;
    public int ByteCount => Native.ByteCount;
    public int AllocationByteCount => Native.ByteCount;
    public bool IsRecycled { get; private set; }
    public void Recycle() { IsRecycled = true; Native.Dispose(); }
    public int GetPixel(int x, int y) => (int)(uint)Native.GetPixel(x, y);
    public void SetPixel(int x, int y, int color) => Native.SetPixel(x, y, (SKColor)(uint)color);
    public bool Compress(CompressFormat format, int quality, Stream stream)
    {
        using var data = Native.Encode(format.Native, quality);
        if (data == null) return false;
        data.SaveTo(stream);
        return true;
    }
    public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) => Task.Run(() => Compress(format, quality, stream));
    public static Bitmap CreateBitmap(int width, int height, Config config) { var b = new SKBitmap(width, height); b.Erase(SKColors.Transparent); return new Bitmap(b); }
    public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => CreateBitmap(source, x, y, width, height, null, false);
    /// <summary>The [x, y, width, height] part of the source, transformed by the matrix.</summary>
    public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
    {
        var matrix = m?.Native ?? SKMatrix.Identity;
        var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
        var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
        using var canvas = new SKCanvas(result);
        canvas.Clear(SKColors.Transparent);
        canvas.Translate(-bounds.Left, -bounds.Top);
        canvas.Concat(ref matrix);
        // The filter argument is ignored, unlike Android, which uses it to choose bilinear
        // filtering when the matrix scales or rotates.
        canvas.DrawBitmap(source.Native, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height));
        return new Bitmap(result);
    }
    public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
        new Bitmap(src.Native.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? SKFilterQuality.Medium : SKFilterQuality.None));
    public sealed class CompressFormat
    {
        internal SKEncodedImageFormat Native;
        public static CompressFormat Jpeg { get; } = new() { Native = SKEncodedImageFormat.Jpeg };
        public static CompressFormat Png { get; } = new() { Native = SKEncodedImageFormat.Png };
        public static CompressFormat Webp { get; } = new() { Native = SKEncodedImageFormat.Webp };
    }
    public sealed class Config
    {
        public static Config Argb8888 { get; } = new();
    }
}
public class BitmapFactory : Object
{
    public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);
    public static Bitmap DecodeFile(string pathName, Options opts) => File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName), opts) : null;
    public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);
    public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts) => Decode(data.AsSpan(offset, length).ToArray(), opts);
    public static Bitmap DecodeStream(Stream stream) { using var m = new MemoryStream(); stream.CopyTo(m); return Decode(m.ToArray(), null); }
    /// <summary>Decodes, or with InJustDecodeBounds only fills OutWidth/OutHeight; InSampleSize shrinks.</summary>
    static Bitmap Decode(byte[] data, Options opts)
    {
        using var codec = SKCodec.Create(new SKMemoryStream(data));
        if (codec == null) { if (opts != null) opts.OutWidth = opts.OutHeight = -1; return null; }
        if (opts != null) { opts.OutWidth = codec.Info.Width; opts.OutHeight = codec.Info.Height; }
        if (opts?.InJustDecodeBounds == true) return null;
        var bitmap = SKBitmap.Decode(codec);
        var sample = Math.Max(1, opts?.InSampleSize ?? 1);
        // Any InSampleSize above 1 divides both sides, so 3 shrinks 300×300 to 100×100; Android
        // rounds it down to a power of two and would give 150×150. OutWidth and OutHeight keep the
        // source size, whereas Android reports the sampled size after a full decode.
        if (sample > 1) bitmap = bitmap.Resize(new SKImageInfo(Math.Max(1, bitmap.Width / sample), Math.Max(1, bitmap.Height / sample)), SKFilterQuality.Medium);
        return new Bitmap(bitmap);
    }
    public class Options : Object
    {
        public virtual bool InJustDecodeBounds { get; set; }
        public virtual int InSampleSize { get; set; }
        public virtual int OutWidth { get; set; }
        public virtual int OutHeight { get; set; }
    }
}
public class Canvas : Object
{
    internal readonly SKCanvas Native;
    readonly Bitmap bitmap;
    public Canvas(Bitmap bitmap) { this.bitmap = bitmap; Native = new SKCanvas(bitmap.Native); }
    public virtual int Width => bitmap.Width;
    public virtual int Height => bitmap.Height;
    public virtual Matrix Matrix { get => new Matrix { Native = Native.TotalMatrix }; set => Native.SetMatrix(value?.Native ?? SKMatrix.Identity); }
    public virtual int Save() => Native.Save();
    public virtual void Restore() => Native.Restore();
    public virtual void Concat(Matrix matrix) { var m = matrix.Native; Native.Concat(ref m); }
    public virtual void Translate(float dx, float dy) => Native.Translate(dx, dy);
    public virtual void Scale(float sx, float sy) => Native.Scale(sx, sy);
    public virtual void Rotate(float degrees) => Native.RotateDegrees(degrees);
    /// <summary>
    /// This always returns true, while Android returns false when the clip becomes empty.
    /// </summary>
    public virtual bool ClipRect(int left, int top, int right, int bottom) { Native.ClipRect(new SKRect(left, top, right, bottom)); return true; }
    /// <summary>
    /// This replaces the pixels with the colour, while Android blends it over the existing pixels,
    /// so translucent colours give different results.
    /// </summary>
    public virtual void DrawColor(Color color) => Native.Clear(color.Native);
    /// <summary>
    /// Every mode other than Clear also replaces the pixels with the colour instead of combining
    /// them by that mode.
    /// </summary>
    public virtual void DrawColor(Color color, PorterDuff.Mode mode) => Native.Clear(mode == PorterDuff.Mode.Clear ? SKColors.Transparent : color.Native);
    public virtual void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => Native.DrawBitmap(bitmap.Native, left, top, paint?.Native);
    public virtual void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) => Native.DrawBitmap(bitmap.Native, src?.ToSK() ?? new SKRect(0, 0, bitmap.Width, bitmap.Height), dst.ToSK(), paint?.Native);
    public virtual void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint) => Native.DrawBitmap(bitmap.Native, src?.ToSK() ?? new SKRect(0, 0, bitmap.Width, bitmap.Height), dst.ToSK(), paint?.Native);
    public virtual void DrawCircle(float cx, float cy, float radius, Paint paint) => Native.DrawCircle(cx, cy, radius, paint.Native);
    public virtual void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => Native.DrawLine(startX, startY, stopX, stopY, paint.Native);
    public virtual void DrawRect(RectF rect, Paint paint) => Native.DrawRect(rect.ToSK(), paint.Native);
    public virtual void DrawRect(Rect rect, Paint paint) => Native.DrawRect(rect.ToSK(), paint.Native);
    public virtual void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) => Native.DrawRoundRect(rect.ToSK(), rx, ry, paint.Native);
    public virtual void DrawText(string text, float x, float y, Paint paint) => Native.DrawText(text, x, y, paint.Native);
    public virtual void DrawPath(Path path, Paint paint) => Native.DrawPath(path.Native, paint.Native);
}
public class Path : Object
{
    internal readonly SKPath Native = new();
    public virtual void MoveTo(float x, float y) => Native.MoveTo(x, y);
    public virtual void LineTo(float x, float y) => Native.LineTo(x, y);
    public virtual void QuadTo(float x1, float y1, float x2, float y2) => Native.QuadTo(x1, y1, x2, y2);
    public virtual void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3) => Native.CubicTo(x1, y1, x2, y2, x3, y3);
    public virtual void Reset() => Native.Reset();
    public virtual bool IsEmpty => Native.IsEmpty;
    public virtual void ComputeBounds(RectF bounds, bool exact) { var b = Native.Bounds; bounds.Set(b.Left, b.Top, b.Right, b.Bottom); }
}
public struct Color
{
    readonly int argb;
    public Color(int argb) { this.argb = argb; }
    public static Color Black => new(unchecked((int)0xFF000000));
    public static Color White => new(-1);
    public static Color Red => new(unchecked((int)0xFFFF0000));
    public static Color Gray => new(unchecked((int)0xFF888888));
    public static Color Transparent => new(0);
    public byte A => (byte)(argb >> 24);
    public byte R => (byte)(argb >> 16);
    public byte G => (byte)(argb >> 8);
    public byte B => (byte)argb;
    internal SKColor Native => (SKColor)(uint)argb;
    public int ToArgb() => argb;
    public static Color Argb(int alpha, int red, int green, int blue) => new((alpha << 24) | ((red & 255) << 16) | ((green & 255) << 8) | (blue & 255));
    public static Color Rgb(int red, int green, int blue) => Argb(255, red, green, blue);
    /// <summary>#RGB, #ARGB, #RRGGBB, #AARRGGBB or a colour name.</summary>
    public static Color ParseColor(string colorString)
    {
        var s = colorString?.Trim() ?? throw new global::Java.Lang.IllegalArgumentException("Unknown color");
        if (!s.StartsWith("#"))
        {
            var known = typeof(SKColors).GetField(s, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase);
            return known != null ? new Color((int)(uint)(SKColor)known.GetValue(null)) : throw new global::Java.Lang.IllegalArgumentException("Unknown color");
        }
        var hex = s[1..];
        if (hex.Length is 3 or 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
        if (hex.Length == 6) hex = "FF" + hex;
        return hex.Length == 8 && uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out var v) ? new Color((int)v) : throw new global::Java.Lang.IllegalArgumentException("Unknown color");
    }
    public static implicit operator int(Color color) => color.argb;
    public override string ToString() => "#" + ((uint)argb).ToString("X8");
}
public class Matrix : Object
{
    internal SKMatrix Native = SKMatrix.Identity;
    public virtual bool PostRotate(float degrees) { Native = SKMatrix.Concat(SKMatrix.CreateRotationDegrees(degrees), Native); return true; }
    public virtual bool PostRotate(float degrees, float px, float py) { Native = SKMatrix.Concat(SKMatrix.CreateRotationDegrees(degrees, px, py), Native); return true; }
    public virtual bool PreRotate(float degrees) { Native = SKMatrix.Concat(Native, SKMatrix.CreateRotationDegrees(degrees)); return true; }
    public virtual bool PostScale(float sx, float sy) { Native = SKMatrix.Concat(SKMatrix.CreateScale(sx, sy), Native); return true; }
    public virtual bool PostTranslate(float dx, float dy) { Native = SKMatrix.Concat(SKMatrix.CreateTranslation(dx, dy), Native); return true; }
    public virtual void SetScale(float sx, float sy, float px, float py) => Native = SKMatrix.CreateScale(sx, sy, px, py);
    public virtual void SetScale(float sx, float sy) => Native = SKMatrix.CreateScale(sx, sy);
    public virtual void Reset() => Native = SKMatrix.Identity;
    public virtual void Set(Matrix src) => Native = src?.Native ?? SKMatrix.Identity;
    public virtual bool MapRect(RectF dst, RectF src) { var r = Native.MapRect(src.ToSK()); dst.Set(r.Left, r.Top, r.Right, r.Bottom); return true; }
    public virtual void MapPoints(float[] pts) { for (var i = 0; i + 1 < pts.Length; i += 2) { var p = Native.MapPoint(pts[i], pts[i + 1]); pts[i] = p.X; pts[i + 1] = p.Y; } }
}
public class Paint : Object
{
    internal readonly SKPaint Native = new();
    public Paint() { }
    /// <summary>
    /// Only the AntiAlias flag takes effect. FilterBitmap, underline and strike-through are stored
    /// in Flags but not applied to the Skia paint.
    /// </summary>
    public Paint(PaintFlags flags) { Flags = flags; AntiAlias = (flags & PaintFlags.AntiAlias) != 0; }
    public virtual PaintFlags Flags { get; set; }
    public virtual bool AntiAlias { get => Native.IsAntialias; set => Native.IsAntialias = value; }
    public virtual Color Color { get => new((int)(uint)Native.Color); set => Native.Color = value.Native; }
    public virtual int Alpha { get => Native.Color.Alpha; set => Native.Color = Native.Color.WithAlpha((byte)value); }
    public virtual float StrokeWidth { get => Native.StrokeWidth; set => Native.StrokeWidth = value; }
    public virtual float TextSize { get => Native.TextSize; set => Native.TextSize = value; }
    public virtual Align TextAlign { get; set; } = Align.Left;
    public virtual Cap StrokeCap { get => Cap.All.First(c => c.Native == Native.StrokeCap); set => Native.StrokeCap = value.Native; }
    public virtual Join StrokeJoin { get => Join.All.First(c => c.Native == Native.StrokeJoin); set => Native.StrokeJoin = value.Native; }
    public virtual void SetStyle(Style style) => Native.Style = style.Native;
    public virtual void SetARGB(int a, int r, int g, int b) => Color = Color.Argb(a, r, g, b);
    public virtual Typeface SetTypeface(Typeface typeface) => typeface;
    public virtual ColorFilter SetColorFilter(ColorFilter filter) => filter;
    public virtual PathEffect SetPathEffect(PathEffect effect) { Native.PathEffect = effect?.Native; return effect; }
    public virtual float MeasureText(string text) => Native.MeasureText(text);
    public virtual void GetTextBounds(string text, int start, int end, Rect bounds)
    {
        var r = new SKRect();
        Native.MeasureText(text[start..end], ref r);
        bounds.Set((int)r.Left, (int)r.Top, (int)Math.Ceiling(r.Right), (int)Math.Ceiling(r.Bottom));
    }
    public virtual float Ascent() => Native.FontMetrics.Ascent;
    public virtual float Descent() => Native.FontMetrics.Descent;
    public virtual float GetFontMetrics(FontMetrics metrics)
    {
        var m = Native.FontMetrics;
        if (metrics != null) { metrics.Ascent = m.Ascent; metrics.Descent = m.Descent; metrics.Top = m.Top; metrics.Bottom = m.Bottom; metrics.Leading = m.Leading; }
        return Native.FontSpacing;
    }
    public sealed class Align
    {
        public static Align Left { get; } = new();
        public static Align Center { get; } = new();
        public static Align Right { get; } = new();
    }
    public sealed class Style
    {
        internal SKPaintStyle Native;
        public static Style Fill { get; } = new() { Native = SKPaintStyle.Fill };
        public static Style Stroke { get; } = new() { Native = SKPaintStyle.Stroke };
        public static Style FillAndStroke { get; } = new() { Native = SKPaintStyle.StrokeAndFill };
    }
    public sealed class Cap
    {
        internal SKStrokeCap Native;
        public static Cap Butt { get; } = new() { Native = SKStrokeCap.Butt };
        public static Cap Round { get; } = new() { Native = SKStrokeCap.Round };
        public static Cap Square { get; } = new() { Native = SKStrokeCap.Square };
        internal static Cap[] All => new[] { Butt, Round, Square };
    }
    public sealed class Join
    {
        internal SKStrokeJoin Native;
        public static Join Miter { get; } = new() { Native = SKStrokeJoin.Miter };
        public static Join Round { get; } = new() { Native = SKStrokeJoin.Round };
        public static Join Bevel { get; } = new() { Native = SKStrokeJoin.Bevel };
        internal static Join[] All => new[] { Miter, Round, Bevel };
    }
    public class FontMetrics : Object
    {
        public float Ascent, Descent, Top, Bottom, Leading;
    }
}
[Flags]
public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, UnderlineText = 8, StrikeThruText = 16 }
public class PathEffect : Object { internal SKPathEffect Native; }
public class DashPathEffect : PathEffect
{
    public DashPathEffect(float[] intervals, float phase) { Native = SKPathEffect.CreateDash(intervals, phase); }
}
public class ColorFilter : Object { }
public class PorterDuff : Object
{
    public sealed class Mode
    {
        public static Mode Clear { get; } = new();
        public static Mode SrcIn { get; } = new();
        public static Mode SrcAtop { get; } = new();
    }
}
public class PorterDuffColorFilter : ColorFilter
{
    public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { }
}
public class Typeface : Object
{
    public static Typeface Default { get; } = new();
    public static Typeface DefaultBold { get; } = new();
    public static Typeface Create(Typeface family, TypefaceStyle style) => style == TypefaceStyle.Bold ? DefaultBold : family ?? Default;
}
public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2 }
public class Point : Object
{
    public Point() { }
    public Point(int x, int y) { X = x; Y = y; }
    public int X { get; set; }
    public int Y { get; set; }
}
public class PointF : Object
{
    public PointF() { }
    public PointF(float x, float y) { X = x; Y = y; }
    public float X { get; set; }
    public float Y { get; set; }
}
public class Rect : Object
{
    public Rect() { }
    public Rect(int left, int top, int right, int bottom) => Set(left, top, right, bottom);
    public int Left { get; set; }
    public int Top { get; set; }
    public int Right { get; set; }
    public int Bottom { get; set; }
    public int Width() => Right - Left;
    public int Height() => Bottom - Top;
    public int CenterX() => (Left + Right) / 2;
    public int CenterY() => (Top + Bottom) / 2;
    public bool Contains(int x, int y) => x >= Left && x < Right && y >= Top && y < Bottom;
    public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    internal SKRect ToSK() => new(Left, Top, Right, Bottom);
    public override string ToString() => $"Rect({Left}, {Top} - {Right}, {Bottom})";
}
public class RectF : Object
{
    public RectF() { }
    public RectF(float left, float top, float right, float bottom) => Set(left, top, right, bottom);
    public RectF(RectF r) => Set(r);
    public float Left { get; set; }
    public float Top { get; set; }
    public float Right { get; set; }
    public float Bottom { get; set; }
    public float Width() => Right - Left;
    public float Height() => Bottom - Top;
    public float CenterX() => (Left + Right) / 2;
    public float CenterY() => (Top + Bottom) / 2;
    public bool Contains(float x, float y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
    public void Inset(float dx, float dy) { Left += dx; Top += dy; Right -= dx; Bottom -= dy; }
    public void Set(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    public void Set(RectF src) => Set(src.Left, src.Top, src.Right, src.Bottom);
    public void RoundOut(Rect dst) => dst.Set((int)Math.Floor(Left), (int)Math.Floor(Top), (int)Math.Ceiling(Right), (int)Math.Ceiling(Bottom));
    internal SKRect ToSK() => new(Left, Top, Right, Bottom);
    public override bool Equals(object obj) => obj is RectF r && r.Left == Left && r.Top == Top && r.Right == Right && r.Bottom == Bottom;
    public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
    public override string ToString() => $"RectF({Left}, {Top}, {Right}, {Bottom})";
}
public class Insets : Object
{
    public int Left { get; set; }
    public int Top { get; set; }
    public int Right { get; set; }
    public int Bottom { get; set; }
}
public class ImageFormat : Object
{
    /// <summary>
    /// YUV_420_888 gives -1 here, whereas Android gives 12 for it as well as for NV21.
    /// </summary>
    public static int GetBitsPerPixel(ImageFormatType format) => format == ImageFormatType.Nv21 ? 12 : -1;
}
public enum ImageFormatType { Nv21 = 17, Yuv420888 = 35 }
/// <summary>A camera frame; without a camera there is none to compress.</summary>
public class YuvImage : Object
{
    public YuvImage(byte[] yuv, ImageFormatType format, int width, int height, int[] strides) { }
    /// <summary>
    /// This always returns false and writes nothing, unlike Android, which encodes the frame as
    /// JPEG.
    /// </summary>
    public virtual bool CompressToJpeg(Rect rectangle, int quality, Stream stream) => false;
}
