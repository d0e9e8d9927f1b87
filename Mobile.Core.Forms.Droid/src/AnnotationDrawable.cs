/*
 * Draws one custom form-field shape onto a PDF page as a PSPDFKit drawable, using the shape,
 * colours and visibility held in an AnnotationModel. UpdateScreenCoordinates maps the model's page
 * rectangle to view pixels whenever the page transformation or the rectangle changes, and the
 * result becomes the drawable's Bounds. Draw then reads Bounds. Signature and image fields get a
 * filled, labelled button sized to fit the zoomed field, radio fields get a circle, and all other
 * fields get a rounded rectangle with a solid or dashed border. Paint is shared across these
 * steps, so the colour, style and stroke set earlier carry into later drawing.
 */
using System;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;
using _Microsoft.Android.Resource.Designer;
using Mobile.Core.Common.Droid;
using PSPDFKit.UI;
using PSPDFKit.UI.Drawable;
using Color = Android.Graphics.Color;

namespace Mobile.Core.Forms.Droid;

public class AnnotationDrawable : PdfDrawable
{
    #region Private Properties
    private RectF PageCoordinates;
    private Context Context;
    /// <summary>
    /// This is recomputed on each read, and Context must be a BaseCoreCompatActivity or the cast
    /// throws; ButtonTextSize below works the same way.
    /// </summary>
    private int ButtonPaddingH => ((BaseCoreCompatActivity)Context).DipsToPixels(4);
    /// <summary>
    /// Horizontal button padding. Draw resets it from the field width before SetTextSizeForButton
    /// and DrawButton read it.
    /// </summary>
    private int ButtonPaddingW { get; set; }
    private int ButtonTextSize => ((BaseCoreCompatActivity)Context).DipsToPixels(8);
    /// <summary>
    /// Shared by fill, border and button drawing, so SetAlpha and SetColorFilter change all of
    /// them.
    /// </summary>
    private Paint Paint = new Paint();
    private Paint TextPaint = new Paint
    {
        AntiAlias = true,
    };
    #endregion
    #region Public Properties
    public AnnotationModel AnnotationModel;
    #endregion
    #region Private Properties
    private RectF ScreenCoordinates = new RectF();
    private PdfFragment Fragment { get; set; }
    private Paint.FontMetrics TextFontMetrics = new Paint.FontMetrics();
    #endregion
    #region Constructors
    public AnnotationDrawable(Context context, AnnotationModel annotationModel, PdfFragment fragment)
    {
        // This holds the model's own RectF, so SetPageCoordinates also updates the model's
        // rectangle.
        PageCoordinates = annotationModel.RectF;
        Context = context;
        AnnotationModel = annotationModel;
        Fragment = fragment;

        TextPaint.Color = new Color(ContextCompat.GetColor(Context, Resource.Color.standardWhite));
        TextPaint.SetTypeface(Typeface.DefaultBold);
        TextPaint.GetFontMetrics(TextFontMetrics);
    }
    #endregion
    #region Public Methods
    public void SetPageCoordinates(RectF pageCoordinates)
    {
        // Copies into the existing rectangle, then remaps it so Bounds follow the new position at
        // once.
        PageCoordinates.Set(pageCoordinates);
        UpdateScreenCoordinates();
    }

    public override void Draw(Canvas canvas)
    {
        // Checked on every draw, so UpdateAnnotionModel can hide an existing drawable without
        // removing it.
        if (!AnnotationModel.ToDraw) return;

        var width = Bounds.Width();
        var height = Bounds.Height();
        // Zoom scale of the fragment's current page. It scales the button size limits so the label
        // grows with zoom.
        var zoomFactor = Fragment.GetZoomScale(Fragment.PageIndex);

        if (AnnotationModel.PDFObjectType == "Signature" || AnnotationModel.PDFObjectType == "ImageFile")
        {
            Paint.Color = AnnotationModel.FillColor;
            Paint.SetStyle(Paint.Style.Fill);

            // Padding steps with the field width in pixels. For example, a width of 200 falls in
            // the second band and gets 10 dp of padding.
            if (width < 170)
                ButtonPaddingW = ((BaseCoreCompatActivity)Context).DipsToPixels(5);
            else if (width < 230)
                ButtonPaddingW = ((BaseCoreCompatActivity)Context).DipsToPixels(10);
            else
                ButtonPaddingW = ((BaseCoreCompatActivity)Context).DipsToPixels(15);


            var MaxButtonWidth = ((BaseCoreCompatActivity)Context).DipsToPixels(67) * zoomFactor;
            var MaxButtonHeight = ((BaseCoreCompatActivity)Context).DipsToPixels(16) * zoomFactor;

            // The label is fitted to the smaller of the field and the zoomed limits, so even a
            // large field gets a button no bigger than 67 x 16 dp times zoom.
            SetTextSizeForButton(AnnotationModel.TextButton,
                                   Math.Min(width, MaxButtonWidth),
                                   Math.Min(height, MaxButtonHeight));
            DrawButton(canvas, new Point(Bounds.Left + width / 2, Bounds.Top + height / 2),
                               AnnotationModel.TextButton);
            return;
        }

        Paint.Color = AnnotationModel.FillColor;
        Paint.SetStyle(Paint.Style.Fill);
        if (AnnotationModel.PDFObjectType == "Radio")
        {
            // The radius is half the width with integer division, so a width of 25 gives 12;
            // height does not affect it.
            canvas.DrawCircle(Bounds.Left + width / 2, Bounds.Top + height / 2, width / 2, Paint);
        }
        else
        {
            canvas.DrawRoundRect(new RectF(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom), 10, 10, Paint);
        }

        // The border is stroked after the fill so it sits on top of it.
        Paint.Color = AnnotationModel.BorderColor;
        Paint.SetStyle(Paint.Style.Stroke);
        Paint.StrokeWidth = AnnotationModel.BorderSize;

        if (AnnotationModel.IsDashedBorder)
        {
            // Dashes of 10 px on and 5 px off.
            Paint.SetPathEffect(new DashPathEffect(new float[] { 10, 5 }, 0));
        }

        if (AnnotationModel.PDFObjectType == "Radio")
        {
            canvas.DrawCircle((Bounds.Left + width / 2), Bounds.Top + height / 2, width / 2, Paint);
        }
        else
        {
            canvas.DrawRoundRect((new RectF(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom)), 10, 10, Paint);
        }
    }

    /// <summary>
    /// Starts at the 8 dp base size, measures the label, then scales the size by the tighter of the
    /// width and height ratios. For example, a base of 24 px, a label of 60 x 18 px and room of 120
    /// x 30 px give ratios of 2 and 1.67, so the text becomes about 40 px.
    /// </summary>
    private void SetTextSizeForButton(string text, float maxWidth, float maxHeight)
    {
        var availableWidth = maxWidth - ButtonPaddingW * 2;
        var availableHeight = maxHeight - ButtonPaddingH * 2;
        var textSize = ButtonTextSize;
        TextPaint.TextSize = textSize;
        var textBounds = new Rect();
        TextPaint.GetTextBounds(text, 0, text.Length, textBounds);
        var textSizeForHeight = textSize * Math.Min(availableWidth / textBounds.Width(), availableHeight / textBounds.Height());
        TextPaint.TextSize = textSizeForHeight;
    }

    /// <summary>
    /// Translates the canvas to the button's centre so the rounded rectangle and text can be laid
    /// out around the origin. Save and Restore keep that offset from carrying into later drawing on
    /// the same canvas.
    /// </summary>
    private void DrawButton(Canvas canvas, Point centerPoint, string str)
    {
        using (var matrix = new Matrix())
        {
            matrix.PostTranslate(centerPoint.X, centerPoint.Y);
            canvas.Save();
            canvas.Concat(matrix);

            using (var rect = new RectF())
            {
                using (var textBounds = new Rect())
                {
                    TextPaint.GetTextBounds(str, 0, str.Length, textBounds);
                    // The box size is the text bounds, at the size set by SetTextSizeForButton,
                    // plus padding on both sides.
                    var width = textBounds.Width() + ButtonPaddingW * 2;
                    var rectHeight = textBounds.Height() + ButtonPaddingH * 2;
                    var halfWidth = width / 2f;
                    var halfHeight = rectHeight / 2f;

                    var point = new PointF(-halfWidth, -halfHeight);
                    rect.Set(point.X, point.Y, point.X + textBounds.Width() + ButtonPaddingW * 2,
                                         point.Y + textBounds.Height() + ButtonPaddingH * 2);
                    // Fills with Paint as Draw left it, which is FillColor in fill style.
                    canvas.DrawRoundRect(rect, 10, 10, Paint);

                    var x = rect.CenterX() - TextPaint.MeasureText(str) / 2f;
                    // Ascent is negative, so subtracting half of descent plus ascent moves the
                    // baseline down and centres the glyphs vertically.
                    var y = rect.CenterY() - (TextPaint.Descent() + TextPaint.Ascent()) / 2f;
                    canvas.DrawText(str, x, y, TextPaint);
                }
            }
            canvas.Restore();
        }
    }

    /// <summary>
    /// The base call runs first so that PdfToPageTransformation is current when the bounds are
    /// remapped from it.
    /// </summary>
    public override void UpdatePdfToViewTransformation(Matrix matrix)
    {
        base.UpdatePdfToViewTransformation(matrix);
        UpdateScreenCoordinates();
    }

    /// <summary>
    /// -1 is Android's PixelFormat value for opaque.
    /// </summary>
    public override int Opacity => -1;
    #endregion
    #region Private Methods
    private void UpdateScreenCoordinates()
    {
        // MapRect writes the transformed page rectangle into ScreenCoordinates, and RoundOut then
        // grows it to whole pixels and stores it in Bounds.
        PdfToPageTransformation.MapRect(ScreenCoordinates, PageCoordinates);
        ScreenCoordinates.RoundOut(Bounds);
        SetBounds(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom);
    }
    #endregion
    #region Override Methods

    public override void SetAlpha(int alpha)
    {
        Paint.Alpha = alpha;
        InvalidateSelf();
    }

    public override void SetColorFilter(ColorFilter colorFilter)
    {
        Paint.SetColorFilter(colorFilter);
        InvalidateSelf();
    }

    /// <summary>
    /// Copies only styling and visibility from the given model, so the rectangle, type, page and
    /// label keep their current values. Invalidating makes the change show on the next draw.
    /// </summary>
    public void UpdateAnnotionModel(AnnotationModel annotationModel)
    {
        AnnotationModel.FillColor = annotationModel.FillColor;
        AnnotationModel.BorderColor = annotationModel.BorderColor;
        AnnotationModel.BorderSize = annotationModel.BorderSize;
        AnnotationModel.IsDashedBorder = annotationModel.IsDashedBorder;

        AnnotationModel.ToDraw = annotationModel.ToDraw;
        InvalidateSelf();
    }
    #endregion
}
