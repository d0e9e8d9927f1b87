/*
 * Choices on the order system sheet: attach or detach, each with its icon.
 */
using Mobile.Core.Utilities.ActionSheet;

namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum OrderSystemsActionType
{
    [ActionSheetItem("ic_attach")] Attach,
    [ActionSheetItem("ic_detach")] Detach
}
