/*
 * Read-only bottom sheet that shows Text in a disabled text view. It opens fully expanded, stays
 * draggable, and has the same theme and host manager choice as the editable sheet, but uses its
 * own layout. WarningTextModalDialogFragment builds on InitBottomSheetContent here and relies on
 * it to set NoteTextView.
 */
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomSheet;
using Mobile.Core.Common.Droid.Services.ActionSheet.BottomSheets;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Droid.Views.Activities;
using TinyIoC;

namespace Veltenex.Mobile.Droid.Services.ActionSheet.BottomSheets.TextModalSheet;

public class TextModalDialogFragment : BaseSheetDialogFragment<string>
{
    public TextModalDialogFragment()
    {
        // Fills [Inject] properties such as Dialog from the global container.
        TinyIoCContainer.Current.BuildUp(this);
    }

    #region Properties

    protected TextView NoteTextView { get; private set; }
    [Inject] public IDialog Dialog { get; set; }

    public string Text { get; set; }

    public string Placeholder { get; set; }

    public string DeleteAlertTitle { get; set; }

    public string DeleteAlertMessage { get; set; }

    public string DeleteAlertActionTitle { get; set; }

    #endregion

    #region Base Sheet Overrides

    public override int Theme => Resource.Style.RoundedCornersBottomSheetDialog;

    protected override int SheetResourceId => Resource.Layout.sheet_bottom_text_modal;

    protected override FragmentManager GetFragmentManager()
    {
        // Uses the child manager of the activity's first fragment when there is one, otherwise the
        // activity's own manager.
        return MainActivity.Instance.SupportFragmentManager.Fragments.FirstOrDefault()?.ChildFragmentManager ?? MainActivity.Instance.SupportFragmentManager;
    }

    protected override void InitBottomSheet()
    {
        var containerParent = View.FindViewById<View>(Resource.Id.sheetContainerParent).Parent as View;
        var behavior = BottomSheetBehavior.From(containerParent!.FindViewById(Resource.Id.sheetContainer));
        behavior.State = BottomSheetBehavior.StateExpanded;

        behavior.Draggable = true;
    }

    protected override void InitBottomSheetContent()
    {
        InitNoteTextView();
    }

    #endregion

    #region Helper Methods

    private void InitNoteTextView()
    {
        NoteTextView = View.FindViewById<TextView>(Resource.Id.editText);
        // Disabled so the view shows the text without accepting input.
        NoteTextView.Enabled = false;
        NoteTextView.SetText(Text, TextView.BufferType.Normal);
    }
    #endregion
}
