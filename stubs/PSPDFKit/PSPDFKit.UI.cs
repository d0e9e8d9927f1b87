// Stand-in for the PSPDFKit PDF SDK: PSPDFKit.Listeners.*, PSPDFKit.UI.*, only the members the app
// calls. The fragment loads its document when its view is made and tells its listeners; form
// element changes reach the form listeners; nothing is drawn.
namespace PSPDFKit.Listeners
{
    using Annotation = global::PSPDFKit.Annotations.Annotation;
    using DocumentSaveOptions = global::PSPDFKit.Document.DocumentSaveOptions;
    using IPdfDocument = global::PSPDFKit.Document.IPdfDocument;
    using MotionEvent = global::Android.Views.MotionEvent;
    using PointF = global::Android.Graphics.PointF;
    using Throwable = global::Java.Lang.Throwable;

    public interface IDocumentListener : global::Android.Runtime.IJavaObject
    {
        void OnDocumentLoaded(IPdfDocument document);
        void OnDocumentLoadFailed(Throwable exception);
        bool OnDocumentSave(IPdfDocument document, DocumentSaveOptions saveOptions);
        void OnDocumentSaved(IPdfDocument document);
        void OnDocumentSaveFailed(IPdfDocument document, Throwable exception);
        void OnDocumentSaveCancelled(IPdfDocument document);
        bool OnPageClick(IPdfDocument document, int pageIndex, MotionEvent e, PointF pagePosition, Annotation clickedAnnotation);
        bool OnDocumentClick();
        void OnPageChanged(IPdfDocument document, int pageIndex);
        void OnDocumentZoomed(IPdfDocument document, int pageIndex, float scaleFactor);
        void OnPageUpdated(IPdfDocument document, int pageIndex);
    }
    public interface IOnDocumentLongPressListener : global::Android.Runtime.IJavaObject
    {
        bool OnDocumentLongPress(IPdfDocument document, int pageIndex, MotionEvent e, PointF pagePosition, Annotation longPressedAnnotation);
    }
}
namespace PSPDFKit.Listeners.Scrolling
{
    public sealed class ScrollState : global::Java.Lang.Object
    {
        public static ScrollState Idle { get; } = new();
        public static ScrollState Dragged { get; } = new();
    }
    public interface IDocumentScrollListener : global::Android.Runtime.IJavaObject
    {
        void OnScrollStateChanged(ScrollState state);
        void OnDocumentScrolled(int currX, int currY, int maxX, int maxY, int extendX, int extendY);
    }
}
namespace PSPDFKit.UI.SpecialMode.Controller
{
    public interface IAnnotationSelectionController : global::Android.Runtime.IJavaObject { }
    public interface IFormEditingController : global::Android.Runtime.IJavaObject
    {
        global::PSPDFKit.Forms.FormElement CurrentlySelectedFormElement { get; }
    }
}
namespace PSPDFKit.UI.SpecialMode.Manager
{
    using Annotation = global::PSPDFKit.Annotations.Annotation;
    using FormElement = global::PSPDFKit.Forms.FormElement;
    using IAnnotationSelectionController = global::PSPDFKit.UI.SpecialMode.Controller.IAnnotationSelectionController;
    using IFormEditingController = global::PSPDFKit.UI.SpecialMode.Controller.IFormEditingController;

    public interface IAnnotationManager : global::Android.Runtime.IJavaObject
    {
        public interface IOnAnnotationSelectedListener : global::Android.Runtime.IJavaObject
        {
            bool OnPrepareAnnotationSelection(IAnnotationSelectionController controller, Annotation annotation, bool annotationCreated);
            void OnAnnotationSelected(Annotation annotation, bool annotationCreated);
        }
    }
    public interface IFormManager : global::Android.Runtime.IJavaObject
    {
        public interface IOnFormElementClickedListener : global::Android.Runtime.IJavaObject { bool OnFormElementClicked(FormElement formElement); }
        public interface IOnFormElementSelectedListener : global::Android.Runtime.IJavaObject { void OnFormElementSelected(FormElement formElement); }
        public interface IOnFormElementUpdatedListener : global::Android.Runtime.IJavaObject { void OnFormElementUpdated(FormElement formElement); }
        public interface IOnFormElementEditingModeChangeListener : global::Android.Runtime.IJavaObject
        {
            void OnEnterFormElementEditingMode(IFormEditingController controller);
            void OnChangeFormElementEditingMode(IFormEditingController controller);
            void OnExitFormElementEditingMode(IFormEditingController controller);
        }
    }
}
namespace PSPDFKit.UI.Drawable
{
    using Context = global::Android.Content.Context;
    using IPdfDocument = global::PSPDFKit.Document.IPdfDocument;
    using Matrix = global::Android.Graphics.Matrix;

    public abstract class PdfDrawable : global::Android.Graphics.Drawables.Drawable
    {
        public virtual Matrix PdfToPageTransformation { get; } = new();
        public virtual void UpdatePdfToViewTransformation(Matrix matrix) => PdfToPageTransformation.Set(matrix);
    }
    public abstract class PdfDrawableProvider : global::Java.Lang.Object
    {
        public abstract IList<PdfDrawable> GetDrawablesForPage(Context context, IPdfDocument document, int pageIndex);
        /// <summary>
        /// Both overloads do nothing here. In the SDK they make the fragment ask this provider for
        /// its drawables again, for every page or for the given one, and redraw them.
        /// </summary>
        public virtual void NotifyDrawablesChanged() { }
        public virtual void NotifyDrawablesChanged(int pageIndex) { }
    }
}
namespace PSPDFKit.UI.Overlay
{
    using Context = global::Android.Content.Context;
    using IPdfDocument = global::PSPDFKit.Document.IPdfDocument;
    using RectF = global::Android.Graphics.RectF;
    using View = global::Android.Views.View;

    public class OverlayLayoutParams : global::Android.Views.ViewGroup.LayoutParams
    {
        public OverlayLayoutParams(RectF pageRect, SizingMode mode) : base(WrapContent, WrapContent) { PageRect = pageRect; Mode = mode; }
        public RectF PageRect { get; }
        public SizingMode Mode { get; }
        public sealed class SizingMode : global::Java.Lang.Object
        {
            public static SizingMode Layout { get; } = new();
            public static SizingMode Scaling { get; } = new();
        }
    }
    public abstract class OverlayViewProvider : global::Java.Lang.Object
    {
        public abstract IList<View> GetViewsForPage(Context context, IPdfDocument document, int pageIndex);
        /// <summary>
        /// Both overloads do nothing here. In the SDK they make the fragment ask this provider for
        /// its overlay views again and lay them out anew.
        /// </summary>
        public virtual void NotifyOverlayViewsChanged() { }
        public virtual void NotifyOverlayViewsChanged(int pageIndex) { }
    }
}
namespace PSPDFKit.UI.Search
{
    using SearchResult = global::PSPDFKit.Document.Search.SearchResult;

    public class SearchResultHighlighter : global::PSPDFKit.UI.Drawable.PdfDrawableProvider
    {
        readonly List<SearchResult> results = new();
        public SearchResultHighlighter(global::Android.Content.Context context) { }
        public SearchResult Selected { get; private set; }
        public virtual void SetSearchResults(IList<SearchResult> searchResults) { results.Clear(); results.AddRange(searchResults); NotifyDrawablesChanged(); }
        public virtual void ClearSearchResults() { results.Clear(); Selected = null; NotifyDrawablesChanged(); }
        public virtual void SetSelectedSearchResult(SearchResult result) { Selected = result; NotifyDrawablesChanged(); }
        /// <summary>
        /// This always returns an empty list, so the stored results and Selected never appear on a
        /// page. The SDK's highlighter returns highlight drawables for the results on the given
        /// page.
        /// </summary>
        public override IList<global::PSPDFKit.UI.Drawable.PdfDrawable> GetDrawablesForPage(global::Android.Content.Context context, global::PSPDFKit.Document.IPdfDocument document, int pageIndex) => new List<global::PSPDFKit.UI.Drawable.PdfDrawable>();
    }
}
namespace PSPDFKit.UI.Inspector
{
    public class PropertyInspectorCoordinatorLayout : global::Android.Widget.FrameLayout
    {
        public PropertyInspectorCoordinatorLayout(global::Android.Content.Context context) : base(context) { }
        public PropertyInspectorCoordinatorLayout(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}
namespace PSPDFKit.UI.Toolbar
{
    public class ContextualToolbar : global::Android.Widget.FrameLayout
    {
        public ContextualToolbar(global::Android.Content.Context context) : base(context) { }
    }
}
namespace PSPDFKit.UI.Outline
{
    public class OutlineView : global::Android.Widget.FrameLayout
    {
        public OutlineView(global::Android.Content.Context context) : base(context) { }
    }
}
namespace PSPDFKit.UI
{
    using Annotation = global::PSPDFKit.Annotations.Annotation;
    using Bundle = global::Android.OS.Bundle;
    using FormElement = global::PSPDFKit.Forms.FormElement;
    using IDocumentListener = global::PSPDFKit.Listeners.IDocumentListener;
    using IDocumentScrollListener = global::PSPDFKit.Listeners.Scrolling.IDocumentScrollListener;
    using IFormManager = global::PSPDFKit.UI.SpecialMode.Manager.IFormManager;
    using IPdfDocument = global::PSPDFKit.Document.IPdfDocument;
    using LayoutInflater = global::Android.Views.LayoutInflater;
    using OverlayViewProvider = global::PSPDFKit.UI.Overlay.OverlayViewProvider;
    using PdfConfiguration = global::PSPDFKit.Configuration.PdfConfiguration;
    using PdfDocument = global::PSPDFKit.Document.PdfDocument;
    using PdfDrawableProvider = global::PSPDFKit.UI.Drawable.PdfDrawableProvider;
    using Uri = global::Android.Net.Uri;
    using View = global::Android.Views.View;
    using ViewGroup = global::Android.Views.ViewGroup;

    /// <summary>Shows a document: it is loaded (a document opened from a file has no fields) when the fragment's view is made.</summary>
    public class PdfFragment : global::AndroidX.Fragment.App.Fragment, global::PSPDFKit.UI.SpecialMode.Controller.IFormEditingController
    {
        /// <summary>
        /// Of these callbacks, only OnDocumentLoaded is ever raised here, once, from Load. The SDK
        /// also reports load failures, saves, clicks, page changes, zooms and page updates to these
        /// listeners.
        /// </summary>
        readonly List<IDocumentListener> documentListeners = new();
        /// <summary>
        /// These are stored but never called, since this stub raises no scroll events. The SDK
        /// reports scroll state and scroll position changes to these listeners.
        /// </summary>
        readonly List<IDocumentScrollListener> scrollListeners = new();
        readonly List<IFormManager.IOnFormElementClickedListener> clicked = new();
        readonly List<IFormManager.IOnFormElementSelectedListener> selected = new();
        readonly List<IFormManager.IOnFormElementUpdatedListener> updated = new();
        readonly List<IFormManager.IOnFormElementEditingModeChangeListener> editing = new();
        /// <summary>
        /// Providers are only stored here, and the stub never asks them for drawables or views. The
        /// SDK queries them for each page it shows.
        /// </summary>
        readonly List<PdfDrawableProvider> drawableProviders = new();
        readonly List<OverlayViewProvider> overlayProviders = new();
        Uri uri;
        IPdfDocument pending;
        FormElement selectedElement;
        float zoom = 1;

        public static PdfFragment NewInstance(Uri documentUri, PdfConfiguration configuration) => new() { uri = documentUri, Configuration = configuration };
        public static PdfFragment NewInstance(IPdfDocument document, PdfConfiguration configuration) => new() { pending = document, Configuration = configuration };
        public virtual PdfConfiguration Configuration { get; private set; }
        public virtual IPdfDocument Document { get; private set; }
        /// <summary>
        /// Setting this only stores the number. The SDK scrolls to that page and reports the change
        /// through OnPageChanged.
        /// </summary>
        public virtual int PageIndex { get; set; }
        public FormElement CurrentlySelectedFormElement => selectedElement;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new global::Android.Widget.FrameLayout(inflater.Context);
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            global::Android.OS.MainQueue.Post(Load);
        }
        void Load()
        {
            if (Document != null) return;
            var document = pending ?? new PdfDocument(uri?.Path, 1, null);
            if (document is PdfDocument d) d.FormElementUpdated += e => { foreach (var l in updated.ToList()) l.OnFormElementUpdated(e); };
            Document = document;
            foreach (var l in documentListeners.ToList()) l.OnDocumentLoaded(document);
        }

        /// <summary>Selecting a form element enters its editing mode; null leaves it.</summary>
        public virtual FormElement SelectedFormElement
        {
            get => selectedElement;
            set
            {
                var was = selectedElement;
                selectedElement = value;
                if (value != null) foreach (var l in selected.ToList()) l.OnFormElementSelected(value);
                foreach (var l in editing.ToList())
                    if (value == null) { if (was != null) l.OnExitFormElementEditingMode(this); }
                    else if (was == null) l.OnEnterFormElementEditingMode(this);
                    else l.OnChangeFormElementEditingMode(this);
            }
        }
        /// <summary>A tap on a form element: the click listeners may take it; else it is selected.</summary>
        public virtual void PerformFormElementClick(FormElement element)
        {
            if (clicked.ToList().Any(l => l.OnFormElementClicked(element))) return;
            SelectedFormElement = element;
        }
        public virtual void ExitCurrentlyActiveMode() => SelectedFormElement = null;
        /// <summary>
        /// This does nothing here. The SDK renders the changed annotation again.
        /// </summary>
        public virtual void NotifyAnnotationHasChanged(Annotation annotation) { }
        public virtual float GetZoomScale(int pageIndex) => zoom;
        /// <summary>
        /// The focus point and duration are ignored: the factor applies at once, with no animation
        /// and no listener call. The SDK zooms around the focus point, animating over duration
        /// milliseconds.
        /// </summary>
        public virtual void ZoomBy(int focusX, int focusY, int pageIndex, float scale, long duration) { zoom *= scale; PageIndex = pageIndex; }
        public virtual void ZoomTo(int focusX, int focusY, int pageIndex, float scale, long duration) { zoom = scale; PageIndex = pageIndex; }

        public virtual void AddDocumentListener(IDocumentListener listener) => documentListeners.Add(listener);
        public virtual void RemoveDocumentListener(IDocumentListener listener) => documentListeners.Remove(listener);
        public virtual void AddDocumentScrollListener(IDocumentScrollListener listener) => scrollListeners.Add(listener);
        public virtual void RemoveDocumentScrollListener(IDocumentScrollListener listener) => scrollListeners.Remove(listener);
        public virtual void AddOnFormElementClickedListener(IFormManager.IOnFormElementClickedListener listener) => clicked.Add(listener);
        public virtual void RemoveOnFormElementClickedListener(IFormManager.IOnFormElementClickedListener listener) => clicked.Remove(listener);
        public virtual void AddOnFormElementSelectedListener(IFormManager.IOnFormElementSelectedListener listener) => selected.Add(listener);
        public virtual void RemoveOnFormElementSelectedListener(IFormManager.IOnFormElementSelectedListener listener) => selected.Remove(listener);
        public virtual void AddOnFormElementUpdatedListener(IFormManager.IOnFormElementUpdatedListener listener) => updated.Add(listener);
        public virtual void RemoveOnFormElementUpdatedListener(IFormManager.IOnFormElementUpdatedListener listener) => updated.Remove(listener);
        public virtual void AddOnFormElementEditingModeChangeListener(IFormManager.IOnFormElementEditingModeChangeListener listener) => editing.Add(listener);
        public virtual void RemoveOnFormElementEditingModeChangeListener(IFormManager.IOnFormElementEditingModeChangeListener listener) => editing.Remove(listener);
        public virtual void AddDrawableProvider(PdfDrawableProvider provider) => drawableProviders.Add(provider);
        public virtual void RemoveDrawableProvider(PdfDrawableProvider provider) => drawableProviders.Remove(provider);
        public virtual void AddOverlayViewProvider(OverlayViewProvider provider) => overlayProviders.Add(provider);
        public virtual void RemoveOverlayViewProvider(OverlayViewProvider provider) => overlayProviders.Remove(provider);
    }
}
