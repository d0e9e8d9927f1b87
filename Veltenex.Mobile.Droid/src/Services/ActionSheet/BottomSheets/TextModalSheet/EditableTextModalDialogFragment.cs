/*
 * Bottom sheet for editing a note; its string result is the edited text on save, or an empty
 * string once deletion is confirmed. Callers set Text, Placeholder, the delete alert strings and
 * SetDraggable before showing, because the init overrides read them while the sheet is built. The
 * text view is set up before the save button, whose wiring subscribes to its TextChanged, and
 * OnDismiss removes that subscription.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomSheet;
using Mobile.Core.Common.Droid.Services.ActionSheet.BottomSheets;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Droid.Views.Activities;
using TinyIoC;

namespace Veltenex.Mobile.Droid.Services.ActionSheet.BottomSheets.TextModalSheet;

public class EditableTextModalDialogFragment : BaseSheetDialogFragment<string>
{
    public EditableTextModalDialogFragment()
    {
        // Fills [Inject] properties such as Dialog from the global container.
        TinyIoCContainer.Current.BuildUp(this);
    }

    #region Attributes

    private Button saveButton;
    /// <summary>
    /// Read in InitBottomSheet, so SetDraggable only takes effect when called before the sheet is
    /// built.
    /// </summary>
    private bool draggable = true;

    #endregion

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

    protected override int SheetResourceId => Resource.Layout.sheet_bottom_text_modal_editable;

    protected override FragmentManager GetFragmentManager()
    {
        // Hosts the sheet in the child manager of the activity's first fragment if there is one,
        // otherwise in the activity's own manager.
        return MainActivity.Instance.SupportFragmentManager.Fragments.FirstOrDefault()?.ChildFragmentManager ?? MainActivity.Instance.SupportFragmentManager;
    }

    protected override void InitBottomSheet()
    {
        var containerParent = View.FindViewById<View>(Resource.Id.sheetContainerParent).Parent as View;
        var behavior = BottomSheetBehavior.From(containerParent!.FindViewById(Resource.Id.sheetContainer));
        behavior.State = BottomSheetBehavior.StateExpanded;

        var headerView = View.FindViewById(Resource.Id.sheetHeader);
        // A non-draggable sheet also hides its header, which still takes up space because the
        // state is Invisible rather than Gone.
        if (!draggable)
        {
            headerView.Visibility = Android.Views.ViewStates.Invisible;
        }

        behavior.Draggable = draggable;
    }

    public void SetDraggable(bool draggable)
    {
        this.draggable = draggable;
    }

    protected override void InitBottomSheetContent()
    {
        InitNoteTextView();
        InitRemoveImageButton();
        InitSaveButton();
    }

    public override void OnDismiss(IDialogInterface dialog)
    {
        NoteTextView.TextChanged -= NoteTextViewOnTextChanged;
        base.OnDismiss(dialog);
    }

    #endregion

    #region Helper Methods

    private void InitNoteTextView()
    {
        NoteTextView = View.FindViewById<EditText>(Resource.Id.editText);
        NoteTextView.SetRawInputType(InputTypes.ClassText);
        // Set before InitSaveButton subscribes to TextChanged, so loading the original note does
        // not run the change handler.
        NoteTextView.SetText(Text, TextView.BufferType.Normal);
        NoteTextView.Hint = Placeholder;

        NoteTextView.PostDelayed(() =>
        {
            NoteTextView.RequestFocus();
            Context.ShowKeyboard(NoteTextView);
        }, 750);
    }

    private void InitRemoveImageButton()
    {
        View.FindViewById<ImageButton>(Resource.Id.removeImageButton).AddClickHandler(() =>
        {
            // Deleting needs confirmation; only the confirm action sets the empty result and
            // closes the sheet.
            Dialog.WithDestructiveAction(DeleteAlertTitle, DeleteAlertMessage, () =>
            {
                Result = string.Empty;
                Dismiss();

                return Task.CompletedTask;
            }, null, rightButtonText: DeleteAlertActionTitle, leftButtonText: "Cancel");
        }, delayMs: 1000);
    }

    private void InitSaveButton()
    {
        saveButton = View.FindViewById<Button>(Resource.Id.confirmButton);
        saveButton.SetText(AppStrings.SaveTitle, TextView.BufferType.Normal);
        saveButton.AddClickHandler(() =>
        {
            Result = NoteTextView.Text;
            Dismiss();
        }, delayMs: 1000);
        // Starts disabled, so the unchanged note cannot be saved.
        saveButton.Enabled = false;

        NoteTextView.TextChanged += NoteTextViewOnTextChanged;
    }

    private void NoteTextViewOnTextChanged(object sender, TextChangedEventArgs e)
    {
        var oldNote = Text;
        var newNote = e.Text?.ToString() ?? string.Empty;
        // E.g. with original "abc", typing "abcd" enables save and deleting back to "abc" disables
        // it again; a null Text is unequal to every string, so any edit enables save.
        var isTextChanged = !newNote.Equals(oldNote, StringComparison.InvariantCulture);

        saveButton.Enabled = isTextChanged;
    }

    #endregion
}
