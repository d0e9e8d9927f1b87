/*
 * Android implementation of the text sheet service. Each method builds and configures a sheet
 * fragment, then shows it tagged with a class name. The two editing sheets are made non-draggable
 * before they are shown, and their tasks complete with the sheet's optional string result.
 */
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Services.ActionSheet;
using Veltenex.Mobile.Droid.Services.ActionSheet.BottomSheets.TextModalSheet;
using System.Threading.Tasks;

namespace Veltenex.Mobile.Droid.Services.ActionSheet;

public class TextModalSheet : ITextModalSheet
{
    public Task<OptionalResult<string>> ShowEditableTextSheetAsync(
        string text,
        string placeholder,
        string deleteAlertTitle,
        string deleteAlertMessage,
        string deleteAlertActionTitle)
    {
        var bottomSheetFragment = new EditableTextModalDialogFragment
        {
            Text = text,
            Placeholder = placeholder,
            DeleteAlertTitle = deleteAlertTitle,
            DeleteAlertMessage = deleteAlertMessage,
            DeleteAlertActionTitle = deleteAlertActionTitle
        };
        bottomSheetFragment.SetDraggable(false);

        return bottomSheetFragment.ShowAsync(nameof(EditableTextModalDialogFragment));
    }

    public Task<OptionalResult<string>> ShowItemsEditEditableTextSheetAsync(
        string text,
        string placeholder)
    {
        // Null text becomes empty, which the items-edit sheet needs for its comparison with the
        // typed text.
        var itemEditBottomSheetFragment = new ItemsEditEditableTextModalDialogFragment
        {
            Text = text ?? string.Empty,
            Placeholder = placeholder
        };
        itemEditBottomSheetFragment.SetDraggable(false);

        return itemEditBottomSheetFragment.ShowAsync(nameof(ItemsEditEditableTextModalDialogFragment));
    }

    public Task<OptionalResult<string>> ShowTextModalSheetAsync(string text)
    {
        return new TextModalDialogFragment { Text = text }.ShowAsync(nameof(TextModalDialogFragment));
    }

    public void ShowWarningTextModalSheet(string text)
    {
        // The show task is neither returned nor awaited, and the warning sheet is tagged with the
        // TextModalDialogFragment name.
        new WarningTextModalDialogFragment { Text = text }.ShowAsync(nameof(TextModalDialogFragment));
    }
}
