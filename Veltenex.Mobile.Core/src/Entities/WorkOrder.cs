// Stored order or quote: the header fields flattened, the child lists and the address kept as text blobs. The worklist sends it in this shape; the detail download fills the rest.
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;
using Veltenex.Mobile.Core.Managers.Form.Entities.Forms;
using Veltenex.Mobile.Core.Resources;

namespace Veltenex.Mobile.Core.Entities;

public class WorkOrder : VeltenexBusinessEntityBase
{
    public string OrderNo { get; set; }

    // Constants.OrderType: "SVC" for an order, "QUO" for a quote.
    public string Type { get; set; }

    public string Company { get; set; }
    public string Contact { get; set; }
    public string PhoneNumber { get; set; }
    public string Status { get; set; }
    public Guid StatusId { get; set; }
    public string WorkTypeId { get; set; }
    public string WorkTypeDesc { get; set; }
    public string DeptId { get; set; }
    public string DeptDesc { get; set; }
    public string Request { get; set; }
    public string SpecialNote { get; set; }
    public double Tax { get; set; }
    public double Freight { get; set; }
    public double SubTotal { get; set; }
    public double? TaxCodePercent { get; set; }
    public double? TaxCode2Percent { get; set; }
    public double? TaxCode3Percent { get; set; }
    public double? TaxCode4Percent { get; set; }
    public bool? Taxable { get; set; }
    public Guid TermsId { get; set; }

    // Number of the order this one follows up, or that this quote was created from.
    public string RefOrder { get; set; }

    public DateTime CreatedDate { get; set; }
    public Guid? JobId { get; set; }
    public string JobNumber { get; set; }

    [TextBlob(nameof(AddressBlobbed))]
    public Address Address { get; set; }
    public string AddressBlobbed { get; set; }

    [TextBlob(nameof(SchedulesBlobbed))]
    public List<Schedule> Schedules { get; set; }
    public string SchedulesBlobbed { get; set; }

    [TextBlob(nameof(DetailsBlobbed))]
    public List<Detail> Details { get; set; }
    public string DetailsBlobbed { get; set; }

    [TextBlob(nameof(OrderContactsBlobbed))]
    public List<OrderContact> OrderContacts { get; set; }
    public string OrderContactsBlobbed { get; set; }

    [TextBlob(nameof(SystemsBlobbed))]
    public List<System> Systems { get; set; }
    public string SystemsBlobbed { get; set; }

    [TextBlob(nameof(PaymentsBlobbed))]
    public List<Payment> Payments { get; set; }
    public string PaymentsBlobbed { get; set; }

    [TextBlob(nameof(SignaturesBlobbed))]
    public List<Signature> Signatures { get; set; }
    public string SignaturesBlobbed { get; set; }

    [TextBlob(nameof(NotesBlobbed))]
    public List<Note> Notes { get; set; }
    public string NotesBlobbed { get; set; }

    [TextBlob(nameof(ClientBlobbed))]
    public List<Client> Client { get; set; }
    public string ClientBlobbed { get; set; }

    [TextBlob(nameof(DocumentsBlobbed))]
    public List<Document> Documents { get; set; }
    public string DocumentsBlobbed { get; set; }

    [TextBlob(nameof(FormsBlobbed))]
    public List<FormManagerForm> Forms { get; set; }
    public string FormsBlobbed { get; set; }

    [Ignore, JsonIgnore]
    public bool IsQuote => Type == Constants.OrderType.Quote;

    [Ignore, JsonIgnore]
    public string CompanyName => Company;

    // The main contact's full name, else the header contact.
    [Ignore, JsonIgnore]
    public string ContactName => GetMainContact()?.FullName is { Length: > 0 } name ? name : Contact;

    // The main contact's first phone, else the header phone.
    [Ignore, JsonIgnore]
    public string MainPhoneNumber => GetMainContact()?.Phone1 is { Length: > 0 } phone ? phone : PhoneNumber;

    [Ignore, JsonIgnore]
    public string ContractInfo => Client?.FirstOrDefault()?.ContractInfo;

    // Schedules from Constants.DaysVisibleInPast days ago on, by local date; never null.
    [Ignore, JsonIgnore]
    public List<Schedule> VisibleSchedules => Schedules?
        .Where(s => s.StartTime.ToLocalTime().Date >= DateTime.Today.AddDays(-Constants.DaysVisibleInPast))
        .ToList() ?? new List<Schedule>();

    public OrderContact GetMainContact()
    {
        return OrderContacts?.FirstOrDefault(c => c.IsMainContact());
    }

    // An order or quote made on the device has no number until the back office assigns one.
    public string GetOrderNo()
    {
        return OrderNo.IsEmpty() ? AppStrings.New : OrderNo;
    }

    public string GetWorkTypeWithFallback()
    {
        return WorkTypeDesc.IsEmpty() ? WorkTypeId : WorkTypeDesc;
    }

    // Sum of the lines' extended prices.
    public double GetSubTotal()
    {
        return (double)(Details?.Sum(d => d.Extended) ?? 0m);
    }

    public bool IsFollowUpOrder()
    {
        return !IsQuote && !RefOrder.IsEmpty();
    }

    // A follow-up made on the device that the back office has not numbered yet.
    public bool IsNewFollowUpOrder()
    {
        return IsFollowUpOrder() && OrderNo.IsEmpty();
    }

    // A quote created from an order.
    public bool IsCreatedQuote()
    {
        return IsQuote && !RefOrder.IsEmpty();
    }

    // Follow-up orders get their schedule set on the device.
    public bool CanReSchedule()
    {
        return IsFollowUpOrder();
    }
}
