using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.Services.Permissions;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Helpers;

/// <summary>
/// Lets the user take or pick a purchase-order photo and gives the path of a working copy.
/// </summary>
public class PoPhotoHelper
{
    [Inject] public IActionSheetService ActionSheetService { get; set; }
    [Inject] public ISMPermissionService PermissionService { get; set; }
    [Inject] public ICoreMediaPicker MediaPicker { get; set; }
    [Inject] public ICoreDocumentFilesystemManager FilesystemManager { get; set; }

    public PoPhotoHelper() => TinyIoCContainer.Current.BuildUp(this);

    /// <summary>
    /// None when the user cancels, lacks the permission or picks nothing.
    /// </summary>
    public async Task<OptionalResult<string>> GetNewPhotoAsync()
    {
        if (!(await ActionSheetService.ShowPurchaseOrderDocumentActionSheetAsync()).TryGetValue(out var action))
            return OptionalResult<string>.None;

        var takePhoto = action == PurchaseOrderDocumentActionType.TakePhoto;
        if (!await (takePhoto ? PermissionService.RunPhotoPermissionFlow() : PermissionService.RunGalleryPermissionFlow()))
            return OptionalResult<string>.None;

        var file = takePhoto ? await MediaPicker.CapturePhotoAsync() : await MediaPicker.PickImageAsync();
        if (file == null)
            return OptionalResult<string>.None;

        return await FilesystemManager.CopyFileToTempLocationPreserveExtension(Guid.NewGuid().ToString(), file);
    }
}
