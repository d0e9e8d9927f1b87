namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum PendingItemActionType
{
    Call,
    Direction
}
