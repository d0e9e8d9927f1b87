/*
 * Choices on the order note sheet; Delete is the only entry.
 */
using Mobile.Core.Utilities.ActionSheet;

namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum OrderNoteActionType
{
    [ActionSheetItem("ic_delete")] Delete
}
