/*
 * Sources for a purchase order photo: take one with the camera or pick one from the gallery.
 */
using Mobile.Core.Utilities.ActionSheet;

namespace Veltenex.Mobile.Core.Services.ActionSheet.Enums;

public enum PurchaseOrderDocumentActionType
{
    [ActionSheetItem("ic_camera")] TakePhoto,
    [ActionSheetItem("ic_image")] PickFromGallery
}
