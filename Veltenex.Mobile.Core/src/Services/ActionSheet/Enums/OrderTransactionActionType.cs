/*
 * Choices on the transaction sheet; Delete is the only entry.
 */
using Mobile.Core.Utilities.ActionSheet;

namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum OrderTransactionActionType
{
    [ActionSheetItem("ic_delete")] Delete
}
