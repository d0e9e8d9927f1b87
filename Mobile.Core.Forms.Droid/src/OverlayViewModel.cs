/*
 * Pairs an overlay ImageView with its page index and visibility flag for OverlayProvider, and
 * exposes fixed drop-down button size limits in dp.
 */
using Android.Content;
using Android.Widget;

namespace Mobile.Core.Forms.Droid;

public class OverlayViewModel
{
    #region Private Properties
    private Context Context { get; set; }

    private static readonly float[] MaxDropDownButton = { 30, 30 };
    #endregion
    #region Public Properties

    public int AnnotationPage;
    public bool ToDraw;
    public ImageView ImageView;
    #endregion
    #region Constructors
    public OverlayViewModel(Context context, int annotationPage, bool toDraw, ImageView imageView)
    {
        Context = context;
        AnnotationPage = annotationPage;
        ToDraw = toDraw;
        ImageView = imageView;
    }

    /// <summary>
    /// Index 1 of the array is read as the height and index 0 as the width.
    /// </summary>
    public static float MaxDropDownButtonHeightDPs() => MaxDropDownButton[1];
    public static float MaxDropDownButtonWidthDPs() => MaxDropDownButton[0];

    #endregion
}
