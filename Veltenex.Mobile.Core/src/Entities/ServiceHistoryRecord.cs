// One past order or quote of a client, as the service history endpoint sends it.
namespace Veltenex.Mobile.Core.Entities;

public class ServiceHistoryRecord
{
    public Guid OrderId { get; set; }
    public string OrderNo { get; set; }

    // Constants.OrderType: "SVC" or "QUO".
    public string OrderType { get; set; }

    public DateTime OrderDate { get; set; }
    public DateTime? LastScheduledDate { get; set; }
    public string OrderStatus { get; set; }
    public string OrderStatusId { get; set; }
    public string OrderRequest { get; set; }
    public string DeptId { get; set; }
    public string DeptDesc { get; set; }
    public string WorkTypeId { get; set; }
    public string WorkTypeDesc { get; set; }
    public string JobId { get; set; }
    public string JobDesc { get; set; }

    public bool IsQuote()
    {
        return OrderType == Constants.OrderType.Quote;
    }
}
