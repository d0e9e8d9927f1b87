namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum OrderSummaryEditActionType
{
    Contact,
    Summary
}
