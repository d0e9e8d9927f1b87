/*
 * Editing sheet variant for item notes: it hides the delete button and enables saving only for
 * non-empty text that differs from the original.
 */
using System;
using Android.Text;
using Android.Views;
using Android.Widget;
using Mobile.Core.Common.Droid.Utility.Extensions;
using TinyIoC;

namespace Veltenex.Mobile.Droid.Services.ActionSheet.BottomSheets.TextModalSheet;

public class ItemsEditEditableTextModalDialogFragment : EditableTextModalDialogFragment
{
    public ItemsEditEditableTextModalDialogFragment()
    {
        TinyIoCContainer.Current.BuildUp(this);
    }

    #region Attributes

    private Button saveButton;

    #endregion

    #region Base Sheet Overrides

    protected override void InitBottomSheetContent()
    {
        // The base setup runs first and already subscribes its own change handler for the same
        // text view and confirm button; this class adds its handler after that one.
        base.InitBottomSheetContent();
        View.FindViewById<ImageButton>(Resource.Id.removeImageButton).Visible(false);
        saveButton = View.FindViewById<Button>(Resource.Id.confirmButton);
        saveButton.Enabled = false;

        NoteTextView.TextChanged += NoteTextViewOnTextChanged;
    }

    private void NoteTextViewOnTextChanged(object sender, TextChangedEventArgs e)
    {
        var newNote = NoteTextView.Text;
        var isNoteFilled = !string.IsNullOrEmpty(newNote);
        // Text must not be null here; ShowItemsEditEditableTextSheetAsync passes an empty string
        // in place of null.
        var isTextChanged = !Text.Equals(newNote, StringComparison.InvariantCulture);

        saveButton.Enabled = isNoteFilled && isTextChanged;
    }

    #endregion

    public override void Dismiss()
    {
        // Removes only this class's handler; the base class removes its own handler in OnDismiss.
        NoteTextView.TextChanged -= NoteTextViewOnTextChanged;
        base.Dismiss();
    }
}
