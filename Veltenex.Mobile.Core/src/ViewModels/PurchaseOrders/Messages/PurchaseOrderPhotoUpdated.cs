// The purchase order photo changed; a null path means it was removed.
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Messages;

public class PurchaseOrderPhotoUpdated : TinyMessageBase
{
    public PurchaseOrderPhotoUpdated(string newLocalFilePath, object sender)
        : base(sender)
    {
        NewLocalFilePath = newLocalFilePath;
    }

    public string NewLocalFilePath { get; }
}
