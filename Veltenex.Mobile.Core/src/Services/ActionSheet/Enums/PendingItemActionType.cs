/*
 * Choices on the pending item sheet: call or get directions; the warehouse sheet reuses them.
 */
using Mobile.Core.Utilities.ActionSheet;

namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum PendingItemActionType
{
    [ActionSheetItem("ic_phone")] Call,
    [ActionSheetItem("ic_directions")] Direction
}
