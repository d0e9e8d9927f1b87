/*
 * Choices for linking an item to a purchase order: create a new one or link to an existing one.
 */
using Mobile.Core.Utilities.ActionSheet;

namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum LinkItemToPurchaseOrderActionType
{
    [ActionSheetItem("ic_add")] CreateNew,
    [ActionSheetItem("ic_link")] LinkToExistingPo
}
