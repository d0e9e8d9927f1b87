/*
 * Carries the local file path of the purchase order photo to preview.
 */
namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

public class PreviewPoPhotoParameter
{
    public PreviewPoPhotoParameter(string localFilePath)
    {
        LocalFilePath = localFilePath;
    }

    public string LocalFilePath { get; }
}
