namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum OrderItemsActionType
{
    Delete
}
