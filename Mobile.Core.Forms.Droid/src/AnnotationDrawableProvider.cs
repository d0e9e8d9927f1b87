/*
 * Gives PSPDFKit one new AnnotationDrawable for each model in CustomAnnotationList that is on the
 * requested page and has ToDraw set. Callers fill the list, and each request builds fresh
 * drawables from it.
 */
using System.Collections.Generic;
using Android.Content;
using PSPDFKit.Document;
using PSPDFKit.UI;
using PSPDFKit.UI.Drawable;

namespace Mobile.Core.Forms.Droid;

public class AnnotationDrawableProvider : PdfDrawableProvider
{
    #region Public Properties
    public List<AnnotationModel> CustomAnnotationList;
    public Context Context;
    private PdfFragment Fragment { get; set; }

    #endregion
    #region Constructors

    public AnnotationDrawableProvider(Context context, PdfFragment fragment)
    {
        CustomAnnotationList = new List<AnnotationModel>();
        Context = context;
        Fragment = fragment;
    }
    #endregion
    #region Overries Methods

    public override IList<PdfDrawable> GetDrawablesForPage(Context p0, IPdfDocument p1, int p2)
    {
        var drawables = new List<PdfDrawable>();

        foreach (var annotationModel in CustomAnnotationList)
        {
            // p2 is the requested page index, and it is matched against each model's
            // AnnotationPage.
            if (p2 == annotationModel.AnnotationPage & annotationModel.ToDraw)
            {
                drawables.Add(new AnnotationDrawable(Context, annotationModel, Fragment));
            }
        }
        return drawables;
    }

    #endregion
}
