/*
 * Choices for editing a summary: change the contact or the summary itself.
 */
using Mobile.Core.Utilities.ActionSheet;

namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum OrderSummaryEditActionType
{
    [ActionSheetItem("ic_contact")] Contact,
    [ActionSheetItem("ic_edit")] Summary
}
