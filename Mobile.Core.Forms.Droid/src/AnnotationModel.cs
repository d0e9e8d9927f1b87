/*
 * Plain data for one custom field: its page rectangle, page, kind, label, colours, border and
 * visibility, read by the annotation drawable and its provider.
 */
using Android.Graphics;

namespace Mobile.Core.Forms.Droid;

public class AnnotationModel
{
    #region Public Properties

    public string FieldFullName;
    public RectF RectF;
    public int BorderSize;
    public Color BorderColor;
    public Color FillColor;
    public bool IsDashedBorder;
    public string PDFObjectType;
    public int AnnotationPage;
    public bool ToDraw;
    public string TextButton;
    #endregion
}
