/*
 * Draws a colored badge over an ImageView's current picture. The drawable is first painted into a
 * new bitmap of its own intrinsic size. A circle, or a rounded rectangle for longer text, is then
 * painted into the corner chosen by BadgeGravity, with optional bold text on it. Finally the
 * bitmap replaces the view's image. The badge size comes from the image size and the text length,
 * and dp values are converted through the view's context.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using AndroidX.Core.Graphics.Drawable;
using Mobile.Core.Common.Droid.Utility.Extensions;

namespace Mobile.Core.Common.Droid.Extensions;

public static class ImageViewExtensions
{
    private const float DEFAULT_BADGE_VERTICAL_PADDING = .75f;
    private const float DEFAULT_BADGE_HORIZONTAL_PADDING = 1.5f;

    /// <summary>
    /// Defaults are a red fill, white text and no text. A textSizeInDp of zero or less means the
    /// text size is derived from the badge. The same view is returned so calls can be chained.
    /// </summary>
    public static ImageView AddSolidColorBadge(this ImageView imageView, Color? color = null,
        BadgeGravity gravity = BadgeGravity.TOP_RIGHT, string text = "", Color? textColor = null,
        float textSizeInDp = 0, float textHorizontalPaddingInDp = DEFAULT_BADGE_HORIZONTAL_PADDING,
        float textVerticalPaddingInDp = DEFAULT_BADGE_VERTICAL_PADDING, float textBadgeCornerRadius = 99999)
    {
        using var paint = new Paint();
        paint.Color = color ?? Color.Red;
        paint.AntiAlias = true;
        paint.SetStyle(Paint.Style.Fill);

        var drawable = imageView.Drawable;
        if ((int)Build.VERSION.SdkInt < 21)
        {
            drawable = DrawableCompat.Wrap(drawable).Mutate();
        }

        // The view must already hold a drawable with a positive intrinsic width and height,
        // because they size the bitmap. The original image is drawn first so the badge lands on
        // top of it.
        var overlay = Bitmap.CreateBitmap(drawable.IntrinsicWidth, drawable.IntrinsicHeight, Bitmap.Config.Argb8888);
        var canvas = new Canvas(overlay);
        drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
        drawable.Draw(canvas);

        var width = canvas.Width;
        var height = canvas.Height;
        // Example for a 100x80 image: Math.Min gives 80, and integer division gives 80 / 2 - 1 =
        // 39, so circleRadius is 19. With text "7", badgeRadius is 20, and each extra character
        // adds one pixel.
        var circleDiameter = Math.Min(width, height) / 2 - 1;
        var circleRadius = circleDiameter / 2;
        var badgeRadius = circleRadius + (text?.Length ?? 0);

        // Left gravities place the centre one badgeRadius in from the left edge, the others one
        // radius in from the right. In the example with TOP_RIGHT that gives x = 80, y = 20, so
        // the circle touches both corner edges.
        var x = gravity == BadgeGravity.TOP_LEFT || gravity == BadgeGravity.BOTTOM_LEFT
            ? badgeRadius
            : width - badgeRadius;
        var y = gravity == BadgeGravity.TOP_LEFT || gravity == BadgeGravity.TOP_RIGHT
            ? badgeRadius
            : height - badgeRadius;

        if (!string.IsNullOrEmpty(text))
        {
            using var textPaint = new Paint();
            using var bounds = new Rect();
            textPaint.Color = textColor ?? Color.White;
            textPaint.SetTypeface(Typeface.DefaultBold);
            var textSizeInPx = imageView.Context.DpToPx(textSizeInDp);
            var textHorizontalPaddingInPx = imageView.Context.DpToPx(textHorizontalPaddingInDp);
            var textVerticalPaddingInPx = imageView.Context.DpToPx(textVerticalPaddingInDp);

            if (textSizeInDp <= 0)
            {
                // In the example, the derived text size is Math.Round(20 * 1.25) = 25 px.
                textSizeInPx = (int)Math.Round(badgeRadius * 1.25f);
            }

            textPaint.TextSize = textSizeInPx;

            textPaint.AntiAlias = true;
            textPaint.TextAlign = Paint.Align.Center;
            textPaint.GetTextBounds(text, 0, text.Length, bounds);
            var textHeight = bounds.Bottom - bounds.Top;
            var textWidth = bounds.Right - bounds.Left;

            // One or two characters go inside the circle. Longer text gets a rectangle sized to
            // the measured text plus padding on each side, pushed into the same corner.
            if (text.Length <= 2)
            {
                // Text is drawn from its baseline, so placing it half the text height below the
                // circle centre makes it look vertically centred.
                var textY = y + textHeight / 2.0f;
                canvas.DrawCircle(x, y, badgeRadius, paint);
                canvas.DrawText(text, x, textY, textPaint);
            }
            else
            {
                var left = gravity == BadgeGravity.TOP_LEFT || gravity == BadgeGravity.BOTTOM_LEFT
                    ? 0
                    : width - (textWidth + textHorizontalPaddingInPx * 2);
                var top = gravity == BadgeGravity.TOP_LEFT || gravity == BadgeGravity.TOP_RIGHT
                    ? 0
                    : height - (textHeight + textVerticalPaddingInPx * 2);
                var rectLeft = left;
                var rectTop = top;
                var rectRight = left + textWidth + textHorizontalPaddingInPx * 2;
                var rectBottom = top + textHeight + textVerticalPaddingInPx * 2;
                var rectWidth = rectRight - rectLeft;
                var rectHeight = rectBottom - rectTop;
                var textX = rectLeft + rectWidth / 2.0f; // Center text position horizontally
                var textY = rectTop + rectHeight - textVerticalPaddingInPx; // Center text position vertically
                var rectF = new RectF(rectLeft, rectTop, rectRight, rectBottom);
                // The very large default corner radius rounds both ends fully, giving a pill
                // shape.
                canvas.DrawRoundRect(rectF, textBadgeCornerRadius, textBadgeCornerRadius, paint);
                canvas.DrawText(text, textX, textY, textPaint);
            }
        }
        else
        {
            canvas.DrawCircle(x, y, badgeRadius, paint);
        }

        // The view now shows the composite bitmap, so calling this again badges the already badged
        // image.
        imageView.SetAdjustViewBounds(true);
        imageView.SetImageBitmap(overlay);
        return imageView;
    }

    public enum BadgeGravity
    {
        TOP_RIGHT = 0,
        BOTTOM_RIGHT = 1,
        BOTTOM_LEFT = 2,
        TOP_LEFT = 3
    }
}
