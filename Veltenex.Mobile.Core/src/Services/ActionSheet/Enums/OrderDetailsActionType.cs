/*
 * Choices on the order details sheet, each tagged with its icon: mail, linked quotes, follow-up
 * and service history.
 */
using Mobile.Core.Utilities.ActionSheet;

namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum OrderDetailsActionType
{
    [ActionSheetItem("ic_email")] Mail,
    [ActionSheetItem("ic_quote")] LinkedQuotes,
    [ActionSheetItem("ic_follow_up")] FollowUp,
    [ActionSheetItem("ic_history")] ServiceHistory
}
