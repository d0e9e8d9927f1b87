namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum LinkItemToPurchaseOrderActionType
{
    CreateNew,
    LinkToExistingPo
}
