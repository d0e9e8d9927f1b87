namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum OrderDetailsActionType
{
    Mail,
    LinkedQuotes,
    FollowUp,
    ServiceHistory
}
