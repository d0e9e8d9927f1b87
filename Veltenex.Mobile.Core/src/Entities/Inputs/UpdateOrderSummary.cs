// Change of an order's address and work type.
namespace Veltenex.Mobile.Core.Entities.Inputs;

public class UpdateOrderSummary
{
    public Guid Id { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }
    public string WorkType { get; set; }
    public string WorkTypeDesc { get; set; }
}
