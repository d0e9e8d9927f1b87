/*
 * Shows a PDF given by file path in a PSPDFKit fragment, with a toolbar that switches between a
 * share/search action bar and a search bar. OnCreate checks the path, wires the buttons, then
 * creates or reuses the fragment and registers a search highlighter on it. Typing runs a text
 * search, and the results and the selected result are kept in fields. The previous and next
 * buttons step through those results, wrapping at the ends, and each step zooms to the result.
 * Done hides the search bar and clears the text, results and selection.
 */
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Mobile.Core.Common.Droid;
using Mobile.Core.Forms.Common.Interfaces;
using Mobile.Core.Utilities;
using PSPDFKit.Document.Search;
using PSPDFKit.UI;
using PSPDFKit.UI.Search;
using System;
using System.Collections.Generic;
using System.Linq;
using _Microsoft.Android.Resource.Designer;
using PSPDFKit.Configuration;
using PSPDFKit.Configuration.Page;
using TinyIoC;
using Uri = Android.Net.Uri;

namespace Mobile.Core.Forms.Droid;

public class BaseFormViewer : BaseCoreCompatActivity
{
    #region Constants

    public static string PDF_PATH = "PDF_PATH";
    public static string PDF_TITLE = "PDF_TITLE";

    #endregion


    #region Injected services

    [Inject]
    public IFormsStrings FormsStrings { get; set; }

    [Inject]
    public IPathUtility PathUtility { get; set; }

    [Inject]
    public IToast IToast { get; set; }

    #endregion


    #region Override Abstract Properties

    protected override int LayoutResource => Resource.Layout.base_form_viewer_activity;
    protected override int ToolbarResource => Resource.Id.ToolbarForms;

    #endregion


    #region Private Properties

    private PdfFragment PdfFragment { get; set; }
    private IList<SearchResult> Results { get; set; }
    private SearchResult SelectedResult { get; set; }
    private SearchResultHighlighter SearchResultHighlighter { get; set; }

    #endregion


    #region Private Views

    private ImageButton NextResultButton { get; set; }
    private ImageButton PrevResultButton { get; set; }
    private ImageButton SearchButton { get; set; }
    private ImageButton ShareButton { get; set; }
    private Button DoneSearchButton { get; set; }
    private LinearLayout NavSearchView { get; set; }
    private LinearLayout NavActionsView { get; set; }
    private EditText SearchEditText { get; set; }

    #endregion


    #region Method Overrides

    protected override void OnCreate(Bundle savedInstanceState)
    {
        // The theme is set before base.OnCreate so it applies to the inflated layout and toolbar.
        SetTheme(Resource.Style.FormsTheme);
        base.OnCreate(savedInstanceState);

        Uri docUri;

        // The activity shows a toast and closes when the path extra is missing or names no
        // existing file.
        if (Intent.Extras.ContainsKey(PDF_PATH) && PathUtility.FileExists(Intent.GetStringExtra(PDF_PATH)))
        {
            var docPath = Intent.GetStringExtra(PDF_PATH);
            docUri = Uri.FromFile(new Java.IO.File(docPath));
        }
        else
        {
            IToast.ShowToast(FormsStrings.FileDoesNotExist);
            Finish();
            return;
        }

        if (Intent.Extras.ContainsKey(PDF_TITLE))
        {
            Toolbar.Title = Intent.GetStringExtra(PDF_TITLE);
            Toolbar.TextAlignment = TextAlignment.Center;
        }
        // Buttons are wired before the viewer exists, because their handlers read PdfFragment and
        // the highlighter only when clicked or typed into.
        InitButtons();
        InitPdfViewer(docUri);
    }

    #endregion

    #region Private Methods

    private void InitButtons()
    {
        NextResultButton = FindViewById<ImageButton>(Resource.Id.next_result_button);
        PrevResultButton = FindViewById<ImageButton>(Resource.Id.previous_result_button);
        NavSearchView = FindViewById<LinearLayout>(Resource.Id.search_nav_container);
        NavActionsView = FindViewById<LinearLayout>(Resource.Id.nav_action_container);
        SearchButton = FindViewById<ImageButton>(Resource.Id.search_button);
        ShareButton = FindViewById<ImageButton>(Resource.Id.share_button);
        DoneSearchButton = FindViewById<Button>(Resource.Id.search_done_button);
        SearchEditText = FindViewById<EditText>(Resource.Id.search_edit_text);


        DoneSearchButton.Text = FormsStrings.Done;
        // Each handler is removed before it is added, so calling this again does not subscribe
        // twice.
        NextResultButton.Click -= NextResultButtonOnClick;
        NextResultButton.Click += NextResultButtonOnClick;

        PrevResultButton.Click -= PrevResultButtonOnClick;
        PrevResultButton.Click += PrevResultButtonOnClick;

        ShareButton.Click -= ShareButtonOnClick;
        ShareButton.Click += ShareButtonOnClick;

        SearchButton.Click -= SearchButtonOnClick;
        SearchButton.Click += SearchButtonOnClick;

        DoneSearchButton.Click -= DoneSearchButtonOnClick;
        DoneSearchButton.Click += DoneSearchButtonOnClick;


        SearchEditText.TextChanged -= SearchEditTextOnTextChanged;
        SearchEditText.TextChanged += SearchEditTextOnTextChanged;
    }

    /// <summary>
    /// Runs on every text change. Old highlights are cleared first and blank text stops there;
    /// otherwise the whole document is searched and the matches are highlighted.
    /// </summary>
    private void SearchEditTextOnTextChanged(object sender, TextChangedEventArgs args)
    {
        SearchResultHighlighter?.ClearSearchResults();

        if (string.IsNullOrWhiteSpace(args.Text.ToString())) return;

        var search = new TextSearch(PdfFragment.Document, PdfFragment.Configuration);
        Results = search.PerformSearch(args.Text.ToString());

        if (Results.IsEnumerableNullOrEmpty()) return;

        HighlightResults(Results);
    }


    private void DoneSearchButtonOnClick(object sender, EventArgs e)
    {
        HiddenKeyboard(ContentView);
        // Fades the search bar out over 300 ms, then swaps visibility and fades the action bar in
        // over another 300 ms.
        NavSearchView.Animate().Alpha(0).SetDuration(300).WithEndAction(new Java.Lang.Runnable(() =>
        {
            NavSearchView.Visibility = ViewStates.Gone;
            NavActionsView.Visibility = ViewStates.Visible;
            NavActionsView.Alpha = 0;
            NavActionsView.Animate().Alpha(1).SetDuration(300);
        }));

        // Emptying the field raises TextChanged, which clears the highlights through
        // SearchEditTextOnTextChanged.
        SearchEditText.Text = string.Empty;
        Results = new List<SearchResult>();
        SelectedResult = null;
    }


    /// <summary>
    /// The reverse of the Done animation: the action bar fades out, then the search bar fades in.
    /// </summary>
    private void SearchButtonOnClick(object sender, EventArgs e)
    {
        NavActionsView.Animate().Alpha(0).SetDuration(300).WithEndAction(new Java.Lang.Runnable(() =>
        {
            NavActionsView.Visibility = ViewStates.Gone;
            NavSearchView.Visibility = ViewStates.Visible;
            NavSearchView.Alpha = 0;
            NavSearchView.Animate().Alpha(1).SetDuration(300);
        }));
    }


    /// <summary>
    /// Shares the file named by the path extra, titled with the activity title. The share task is
    /// not awaited.
    /// </summary>
    private void ShareButtonOnClick(object sender, EventArgs e)
    {
        var request = new ShareFileRequest();
        request.Title = Title;
        request.File = new ShareFile(Intent.GetStringExtra(PDF_PATH));
        Microsoft.Maui.ApplicationModel.DataTransfer.Share.RequestAsync(request).RunAsync();
    }

    /// <summary>
    /// Steps back through Results, wrapping from the first to the last; with 3 results, index 0
    /// moves to index 2. Nothing happens when the selection is not in Results, as after Done.
    /// </summary>
    private void PrevResultButtonOnClick(object sender, EventArgs e)
    {
        var index = Results.IndexOf(SelectedResult);
        if (index == -1) return;
        SelectedResult = index > 0 ? Results[index - 1] : Results.Last();
        HighlightResult(SelectedResult);
    }

    /// <summary>
    /// Mirror of the previous handler, wrapping from the last result to the first.
    /// </summary>
    private void NextResultButtonOnClick(object sender, EventArgs e)
    {
        var index = Results.IndexOf(SelectedResult);
        if (index == -1) return;
        SelectedResult = index < Results.Count - 1 ? Results[index + 1] : Results.First();
        HighlightResult(SelectedResult);
    }

    /// <summary>
    /// Centres on the match's first rectangle, zooming to scale 2 over 200 ms, then marks that
    /// match as the selected highlight.
    /// </summary>
    private void HighlightResult(SearchResult res)
    {
        var rect = res.TextBlock.PageRects.Cast<Android.Graphics.RectF>().First();
        PdfFragment.ZoomTo((int)rect.CenterX(), (int)rect.CenterY(), res.PageIndex, 2, 200);
        SearchResultHighlighter.SetSelectedSearchResult(res);
    }

    private void InitPdfViewer(Uri docUri)
    {
        // Vertical continuous scrolling with pages fitted to the view width.
        var configuration = new PdfConfiguration.Builder()
                                    .ScrollbarsEnabled(true)
                                    .ScrollDirection(PageScrollDirection.Vertical)
                                    .ScrollMode(PageScrollMode.Continuous)
                                    .FitMode(PageFitMode.FitToWidth)
                                    .Build();

        SearchResultHighlighter = new SearchResultHighlighter(this);
        // To display the first PDF for a certain URI, call the static method NewInstance with your desired document and (optionally) configuration.
        PdfFragment = SupportFragmentManager.FindFragmentById(Resource.Id.pdfFragment) as PdfFragment;
        // An existing fragment, such as one restored after a configuration change, is reused; the
        // new highlighter is added as a drawable provider either way.
        if (PdfFragment == null)
        {
            PdfFragment = PdfFragment.NewInstance(docUri, configuration);
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.pdfFragment, PdfFragment).Commit();
        }
        PdfFragment.AddDrawableProvider(SearchResultHighlighter);
    }

    /// <summary>
    /// Shows the search bar, passes every match to the highlighter and selects a starting match
    /// near the page in view.
    /// </summary>
    private void HighlightResults(IList<SearchResult> results)
    {
        NavSearchView.Visible(true);
        SearchResultHighlighter?.SetSearchResults(results);
        SelectedResult = GetFirstOrNearestItem(results, PdfFragment.PageIndex);
        HighlightResult(SelectedResult);
    }

    /// <summary>
    /// Prefers the first match on the current page, otherwise the match with the smallest page
    /// distance, taking the earlier one in the list on a tie. For example, on page 4 with matches
    /// on pages 1 and 6, page 6 is chosen (distance 2 against 3). Callers pass a non-empty list.
    /// </summary>
    private SearchResult GetFirstOrNearestItem(IList<SearchResult> items, int currentPage)
    {
        var item = items.FirstOrDefault(item => item.PageIndex == currentPage);
        if (item != null) return item;
        return items.MinBy((item) => Math.Abs(item.PageIndex - currentPage));
    }

    #endregion
}
