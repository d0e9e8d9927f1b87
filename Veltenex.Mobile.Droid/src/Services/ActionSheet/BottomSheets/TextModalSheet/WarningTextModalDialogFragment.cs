/*
 * Read-only text sheet that shows its text in red at size 14, as a warning.
 */
using Android.Graphics;
using Veltenex.Mobile.Droid.Extensions;

namespace Veltenex.Mobile.Droid.Services.ActionSheet.BottomSheets.TextModalSheet;

public class WarningTextModalDialogFragment : TextModalDialogFragment
{
    #region Base Sheet Overrides

    protected override void InitBottomSheetContent()
    {
        base.InitBottomSheetContent();

        NoteTextView.SetTextColor(Resource.Color.red_ui_2.GetColor());
        // The TextSize setter takes scaled pixels, so 14 follows the user's font scale.
        NoteTextView.TextSize = 14;
    }

    #endregion
}
