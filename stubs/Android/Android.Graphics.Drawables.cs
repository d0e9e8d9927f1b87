// Stand-in for Android: Android.Graphics.Drawables, only the members the app calls.
namespace Android.Graphics.Drawables;

using ColorStateList = global::Android.Content.Res.ColorStateList;
using Object = global::Java.Lang.Object;

public abstract class Drawable : Object
{
    Rect bounds = new();
    public virtual Rect Bounds { get => bounds; set => bounds = value ?? new Rect(); }
    public virtual int IntrinsicWidth => -1;
    public virtual int IntrinsicHeight => -1;
    public abstract int Opacity { get; }
    public abstract void Draw(Canvas canvas);
    public abstract void SetAlpha(int alpha);
    public abstract void SetColorFilter(ColorFilter colorFilter);
    public virtual int Alpha { get; set; } = 255;
    public virtual void SetBounds(int left, int top, int right, int bottom) => bounds = new Rect(left, top, right, bottom);
    public virtual void InvalidateSelf() { }
    public virtual Drawable Mutate() => this;
    public virtual void SetFilterBitmap(bool filter) { }
    public virtual void SetTint(int tintColor) => TintColor = tintColor;
    public virtual void SetTintList(ColorStateList tint) => TintColor = tint?.DefaultColor;
    internal int? TintColor;
}
public class ColorDrawable : Drawable
{
    public ColorDrawable(Color color) { Color = color; }
    public virtual Color Color { get; set; }
    public override int Opacity => Color.A == 255 ? -1 : -3;
    public override void Draw(Canvas canvas) => canvas.DrawRect(Bounds, new Paint { Color = Color });
    public override void SetAlpha(int alpha) => Color = Color.Argb(alpha, Color.R, Color.G, Color.B);
    public override void SetColorFilter(ColorFilter colorFilter) { }
}
public class BitmapDrawable : Drawable
{
    public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
    public BitmapDrawable(global::Android.Content.Res.Resources res, Bitmap bitmap) : this(bitmap) { }
    public virtual Bitmap Bitmap { get; }
    public override int IntrinsicWidth => Bitmap?.Width ?? -1;
    public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    public override int Opacity => -3;
    public override void Draw(Canvas canvas) => canvas.DrawBitmap(Bitmap, null, Bounds, null);
    public override void SetAlpha(int alpha) => Alpha = alpha;
    public override void SetColorFilter(ColorFilter colorFilter) { }
}
/// <summary>A &lt;shape&gt; drawable: filled with its colour; also the blank placeholder of drawable resources.</summary>
public class GradientDrawable : Drawable
{
    public GradientDrawable() { }
    public int ResourceId { get; init; }
    public virtual ColorStateList Color { get; private set; }
    public virtual float CornerRadius { get; private set; }
    public virtual ShapeType Shape { get; private set; }
    public override int Opacity => -3;
    public virtual void SetColor(int argb) => Color = new ColorStateList(argb);
    public virtual void SetColor(ColorStateList colorStateList) => Color = colorStateList;
    public virtual void SetCornerRadius(float radius) => CornerRadius = radius;
    public virtual void SetShape(ShapeType shape) => Shape = shape;
    /// <summary>
    /// Draws no border, unlike Android.
    /// </summary>
    public virtual void SetStroke(int width, Color color) { }
    public override void Draw(Canvas canvas) { if (Color != null) canvas.DrawRoundRect(new RectF(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom), CornerRadius, CornerRadius, new Paint { Color = new Color(Color.DefaultColor) }); }
    public override void SetAlpha(int alpha) => Alpha = alpha;
    public override void SetColorFilter(ColorFilter colorFilter) { }
}
public class LayerDrawable : Drawable
{
    readonly Dictionary<int, Drawable> layers = new();
    /// <summary>
    /// Layers take their index as id, and SetDrawableByLayerId adds an unknown id; in Android,
    /// layers have no id unless one is set, and that call returns false for an unknown id.
    /// </summary>
    public LayerDrawable(Drawable[] layers) { for (var i = 0; i < layers.Length; i++) this.layers[i] = layers[i]; }
    public virtual Drawable FindDrawableByLayerId(int id) => layers.TryGetValue(id, out var d) ? d : null;
    public virtual bool SetDrawableByLayerId(int id, Drawable drawable) { layers[id] = drawable; return true; }
    public override int Opacity => -3;
    public override void Draw(Canvas canvas) { foreach (var l in layers.Values) l.Draw(canvas); }
    public override void SetAlpha(int alpha) => Alpha = alpha;
    public override void SetColorFilter(ColorFilter colorFilter) { }
}
public enum ShapeType { Rectangle = 0, Oval = 1 }
