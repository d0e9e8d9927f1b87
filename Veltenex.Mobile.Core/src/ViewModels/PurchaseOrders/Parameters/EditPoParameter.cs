// Opens an existing purchase order; NavSource says where from, which decides where going back leads.
namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

public class EditPoParameter : BasePoNavParameter
{
    public enum EditSource
    {
        ViewPoFromList,
        ViewLinkedPo,
        LinkItemToExistingPo
    }

    public Guid PoId { get; init; }

    public EditSource NavSource { get; init; }
}
