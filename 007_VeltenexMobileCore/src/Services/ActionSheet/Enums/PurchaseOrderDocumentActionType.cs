namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum PurchaseOrderDocumentActionType
{
    TakePhoto,
    PickFromGallery
}
