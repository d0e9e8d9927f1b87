/*
 * Returns the overlay ImageViews that belong on a requested page, taken from the models in
 * CustomOverlayViewList whose ToDraw is set.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using PSPDFKit.Document;
using PSPDFKit.UI;
using PSPDFKit.UI.Overlay;

namespace Mobile.Core.Forms.Droid;

public class OverlayProvider : OverlayViewProvider
{
    #region Public Properties

    public List<OverlayViewModel> CustomOverlayViewList;
    public Context Context;
    private PdfFragment Fragment { get; set; }

    #endregion
    #region Constructors

    public OverlayProvider(Context context, PdfFragment fragment)
    {
        CustomOverlayViewList = new List<OverlayViewModel>();
        Context = context;
        Fragment = fragment;
    }
    #endregion
    #region Overries Methods

    /// <summary>
    /// No views are created here. The same ImageView instances held by the models are returned on
    /// each call, so a view is shared across calls.
    /// </summary>
    public override IList<View> GetViewsForPage(Context context, IPdfDocument p1, int p2)
    {
        var overlayViews = new List<View>();

        foreach (var overlayViewModel in CustomOverlayViewList)
        {
            if (p2 == overlayViewModel.AnnotationPage & overlayViewModel.ToDraw)
            {
                overlayViews.Add(overlayViewModel.ImageView);
            }
        }
        return overlayViews;
    }

    #endregion
}
