using System.Collections.Concurrent;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Inputs;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Order;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.WorkOrder;

/// <summary>
/// Orders and quotes live in the local database; edits are saved there first and then queued for the
/// server through WorkOrderProxy. Orders opened from service history are fetched and kept in memory, and stored when
/// not stored yet (the screens of their tiles read the database).
/// </summary>
public class WorkOrderManager : SMBaseManager, IWorkOrderManager
{
    private readonly ConcurrentDictionary<Guid, Entities.WorkOrder> HistoryItems = new();

    [Inject] public WorkOrderProxy WorkOrderProxy { get; set; }
    [Inject] public ILookUpManager LookUpManager { get; set; }
    [Inject] public LocationReader LocationReader { get; set; }

    public Task<Entities.WorkOrder> GetWorkOrderAsync(Guid orderId) => DbProxy.GetWithChildrenAsync<Entities.WorkOrder>(orderId);

    public Task<IEnumerable<Entities.WorkOrder>> GetWorkOrdersAsync() => DbProxy.AllWithChildrenAsync<Entities.WorkOrder>();

    /// <summary>
    /// Orders with a schedule starting inside the range.
    /// </summary>
    public async Task<IEnumerable<Entities.WorkOrder>> GetWorkOrdersByDateAsync(DateTimeRange schedDatesUtc)
        => (await GetWorkOrdersAsync()).Where(o => o.Schedules?.Any(s => schedDatesUtc.Contains(s.StartTime)) == true).ToList();

    public async Task<IEnumerable<Entities.WorkOrder>> GetWorkOrdersWithoutScheduleAsync()
        => (await GetWorkOrdersAsync()).Where(o => o.Schedules.IsEnumerableNullOrEmpty()).ToList();

    public Task UpsertWorkOrdersAsync(List<Entities.WorkOrder> workOrders) => DbProxy.SaveWithChildrenAsync<Entities.WorkOrder>(workOrders);

    public Task DeleteWorkOrdersAsync(List<Entities.WorkOrder> workOrders) => DbProxy.DeleteAsync<Entities.WorkOrder>(workOrders);

    /// <summary>
    /// Fills the stored orders (or new ones) with the server's header and child lists; fields the
    /// detail does not carry keep their stored values.
    /// </summary>
    public async Task DownloadWorkOrdersDetailAsync(List<Guid> workOrderIds)
    {
        var response = await WorkOrderProxy.GetWorkOrderDetailAsync(workOrderIds);
        var orders = new List<Entities.WorkOrder>();
        foreach (var detail in response?.Data ?? [])
        {
            var order = await GetWorkOrderAsync(detail.Header.Id) ?? new Entities.WorkOrder { Id = detail.Header.Id };
            orders.Add(Fill(order, detail));
        }

        await UpsertWorkOrdersAsync(orders);
    }

    public bool TryGetWorkOrderHistoryItemCachedModel(Guid orderId, out Entities.WorkOrder cachedOrder)
        => HistoryItems.TryGetValue(orderId, out cachedOrder);

    /// <summary>
    /// Fetches one order for read-only viewing (stored when not yet); null when the server has none.
    /// </summary>
    public async Task<Entities.WorkOrder> GetWorkOrderAsHistoryItemAsync(Guid orderId)
    {
        var response = await WorkOrderProxy.GetWorkOrderDetailAsync([orderId]);
        var detail = response?.Data?.FirstOrDefault();
        if (detail == null)
            return null;

        var order = HistoryItems[orderId] = Fill(new Entities.WorkOrder { Id = orderId }, detail);
        if (await GetWorkOrderAsync(orderId) == null)
            await UpsertWorkOrdersAsync([order]);
        return order;
    }

    public async Task<List<OrdSts>> GetAllOrderStatusesAsync()
        => (await DbProxy.AllWithChildrenAsync<OrdSts>()).Where(s => s.Type == Constants.OrderType.Order).ToList();

    public async Task<List<OrdSts>> GetAllQuoteStatusesAsync()
        => (await DbProxy.AllWithChildrenAsync<OrdSts>()).Where(s => s.Type == Constants.OrderType.Quote).ToList();

    /// <summary>
    /// Order and quote statuses in one list, one entry per status name.
    /// </summary>
    public async Task<List<OrdSts>> GetMergedStatusesAsync()
        => (await GetAllOrderStatusesAsync()).Concat(await GetAllQuoteStatusesAsync()).DistinctBy(s => s.Status).ToList();

    /// <summary>
    /// Quote statuses for a quote, order statuses otherwise; empty for an unknown order.
    /// </summary>
    public async Task<List<OrdSts>> GetOrderStatusesAsync(Guid orderId)
    {
        var order = await GetWorkOrderAsync(orderId);
        if (order == null)
            return [];

        return order.IsQuote ? await GetAllQuoteStatusesAsync() : await GetAllOrderStatusesAsync();
    }

    /// <summary>
    /// Sets the status locally and queues the change with the current position when one can be had.
    /// Returns the new status, or null when the order or the status is unknown.
    /// </summary>
    public async Task<OrdSts> UpdateOrderStatusAsync(Guid orderId, Guid statusId)
    {
        var order = await GetWorkOrderAsync(orderId);
        var status = (await GetOrderStatusesAsync(orderId)).Find(s => s.Id == statusId);
        if (order == null || status == null)
            return null;

        order.Status = status.Status;
        order.StatusId = status.Id;
        await DbProxy.SaveWithChildrenAsync(order);

        var location = await LocationReader.GetCurrentLocation(forceGetLocation: true, timeout: 10);
        await WorkOrderProxy.ChangeOrderStatusAsync(orderId, statusId, location);
        BusManager.Publish(new OrderUpdatedMessage(this, orderId));
        return status;
    }

    /// <summary>
    /// The stored quotes whose reference order is this order.
    /// </summary>
    public async Task<Entities.WorkOrder[]> GetLinkedQuotesAsync(Guid orderId)
    {
        var order = await GetWorkOrderAsync(orderId);
        if (string.IsNullOrEmpty(order?.OrderNo))
            return [];

        return (await GetWorkOrdersAsync()).Where(o => o.IsQuote && o.RefOrder == order.OrderNo).ToArray();
    }

    /// <summary>
    /// The two-letter codes that order addresses keep in State.
    /// </summary>
    public string[] GetStates() => StateNameAbbreviationList.StatesAndAbbreviations.Select(s => s.Abbreviation).ToArray();

    public async Task UpdateWorkOrderSummaryAsync(Guid orderId, string address1, string address2, string city, string state, string zip, WorkType workType)
    {
        var order = await GetWorkOrderAsync(orderId);
        if (order == null)
            return;

        order.Address ??= new Entities.Address();
        order.Address.Address1 = address1;
        order.Address.Address2 = address2;
        order.Address.City = city;
        order.Address.State = state;
        order.Address.Zip = zip;
        order.WorkTypeId = workType.Code;
        order.WorkTypeDesc = workType.Desc;
        await DbProxy.SaveWithChildrenAsync(order);

        await WorkOrderProxy.UpdateOrderSummaryAsync(new UpdateOrderSummary
        {
            Id = orderId,
            Address1 = address1,
            Address2 = address2,
            City = city,
            State = state,
            Zip = zip,
            WorkType = workType.Code,
            WorkTypeDesc = workType.Desc
        });
        BusManager.Publish(new OrderUpdatedMessage(this, orderId));
    }

    /// <summary>
    /// Replaces the order's contact with the same Id, or adds it.
    /// </summary>
    public async Task UpsertOrderContactAsync(Guid orderId, OrderContact contact)
    {
        var order = await GetWorkOrderAsync(orderId);
        if (order == null)
            return;

        order.OrderContacts ??= [];
        order.OrderContacts.RemoveAll(c => c.Id == contact.Id);
        order.OrderContacts.Add(contact);
        await DbProxy.SaveWithChildrenAsync(order);

        await WorkOrderProxy.UpsertOrderContactAsync(contact);
        BusManager.Publish(new OrderUpdatedMessage(this, orderId));
    }

    public async Task ClearOrderSchedulesAsync(Guid orderId)
    {
        var order = await GetWorkOrderAsync(orderId);
        if (order == null)
            return;

        var scheduleIds = (order.Schedules ?? []).Select(s => s.Id).ToArray();
        order.Schedules = [];
        await DbProxy.SaveWithChildrenAsync(order);

        await WorkOrderProxy.ClearOrderSchedules(scheduleIds);
        BusManager.Publish(new OrderUpdatedMessage(this, orderId));
    }

    /// <summary>
    /// Schedules the logged-in employee for one hour from the given UTC start.
    /// </summary>
    public async Task AddOrderQuoteScheduleAsync(Guid orderId, DateTime startTimeUtc)
    {
        var order = await GetWorkOrderAsync(orderId);
        if (order == null)
            return;

        var employee = await LookUpManager.GetLoggedEmployeesAsync();
        var schedule = new Schedule
        {
            Id = Guid.NewGuid(),
            ScheduleDate = startTimeUtc.Date,
            StartTime = startTimeUtc,
            EmployeeId = employee.EmpId,
            Duration = 1
        };
        order.Schedules ??= [];
        order.Schedules.Add(schedule);
        await DbProxy.SaveWithChildrenAsync(order);

        await WorkOrderProxy.AddOrderQuoteSchedules(orderId, schedule);
        BusManager.Publish(new OrderUpdatedMessage(this, orderId));
    }

    /// <summary>
    /// Creates a follow-up order or a quote of the given order: same customer, address and terms, the
    /// chosen items, the systems when asked, the schedule when given, and the first status of its kind.
    /// Returns the new id, or Guid.Empty when the source order is unknown.
    /// </summary>
    public async Task<Guid> CreateFollowUpOrderOrQuoteAsync(Guid orderId, bool isOrder, WorkType workType, Department department,
        string request, bool copySystems, List<Detail> items, Schedule schedule)
    {
        var source = await GetWorkOrderAsync(orderId);
        if (source == null)
            return Guid.Empty;

        var status = (isOrder ? await GetAllOrderStatusesAsync() : await GetAllQuoteStatusesAsync()).FirstOrDefault();
        var order = new Entities.WorkOrder
        {
            Id = Guid.NewGuid(),
            Type = isOrder ? Constants.OrderType.Order : Constants.OrderType.Quote,
            Company = source.Company,
            Address = source.Address,
            PhoneNumber = source.PhoneNumber,
            Contact = source.Contact,
            Status = status?.Status,
            StatusId = status?.Id ?? Guid.Empty,
            WorkTypeId = workType.Code,
            WorkTypeDesc = workType.Desc,
            DeptId = department.Id.ToString(),
            DeptDesc = department.Desc,
            Request = request,
            CreatedDate = DateTime.UtcNow,
            SubTotal = (double)items.Sum(i => i.Extended),
            TaxCodePercent = source.TaxCodePercent,
            TaxCode2Percent = source.TaxCode2Percent,
            TaxCode3Percent = source.TaxCode3Percent,
            TaxCode4Percent = source.TaxCode4Percent,
            Taxable = source.Taxable,
            TermsId = source.TermsId,
            JobId = source.JobId,
            JobNumber = source.JobNumber,
            RefOrder = source.OrderNo,
            Details = items,
            OrderContacts = [],
            Systems = copySystems ? source.Systems : [],
            Payments = [],
            Signatures = [],
            Notes = [],
            Client = source.Client,
            Documents = [],
            Forms = [],
            Schedules = schedule == null ? [] : [schedule]
        };
        await DbProxy.SaveWithChildrenAsync(order);

        await WorkOrderProxy.CreateOrderQuote(order);
        BusManager.Publish(new OrderUpdatedMessage(this, order.Id));
        return order.Id;
    }

    /// <summary>
    /// The start of the order's schedule nearest to now, or null without schedules.
    /// </summary>
    public Task<DateTime?> GetClosestScheduledDate(Entities.WorkOrder order)
        => Task.FromResult(order.Schedules?.OrderBy(s => (s.StartTime - DateTime.UtcNow).Duration()).Select(s => (DateTime?)s.StartTime).FirstOrDefault());

    private static Entities.WorkOrder Fill(Entities.WorkOrder order, WorkOrderDetail detail)
    {
        var header = detail.Header;
        order.OrderNo = header.OrderNo;
        order.Type = header.Type;
        order.Company = header.Company;
        order.Address = new Entities.Address
        {
            Address1 = header.Address1,
            Address2 = header.Address2,
            Address3 = header.Address3,
            City = header.City,
            State = header.State,
            Zip = header.Zip
        };
        order.PhoneNumber = header.Phone1;
        order.Status = header.Status;
        order.StatusId = header.StatusId;
        order.WorkTypeId = header.WorkType;
        order.WorkTypeDesc = header.WorkTypeDesc;
        order.DeptId = header.DeptId;
        order.DeptDesc = header.DeptDesc;
        order.Contact = header.Contact;
        order.CreatedDate = header.DatetimeIn;
        order.Request = header.Request;
        order.Tax = header.Tax;
        order.Freight = header.Freight;
        order.SubTotal = header.SubTotal;
        order.TaxCodePercent = header.TaxCodePercent;
        order.TaxCode2Percent = header.TaxCode2Percent;
        order.TaxCode3Percent = header.TaxCode3Percent;
        order.TaxCode4Percent = header.TaxCode4Percent;
        order.Taxable = header.Taxable;
        order.TermsId = header.TermsId;
        order.JobId = header.Job?.Id;
        order.JobNumber = header.Job?.JobId;
        order.RefOrder = header.RefOrder;
        order.Details = detail.Details ?? [];
        order.OrderContacts = detail.OrderContacts ?? [];
        order.Systems = detail.Systems ?? [];
        order.Payments = detail.Payments ?? [];
        order.Signatures = detail.Signatures ?? [];
        order.Notes = detail.Notes ?? [];
        order.Client = detail.Client ?? [];
        order.Documents = detail.Documents ?? [];
        order.Forms = detail.OrderForms ?? [];
        order.Schedules = detail.Schedules ?? [];
        return order;
    }
}
