/*
 * Covers work orders and quotes. It reads one order, all of them, those scheduled in a UTC date
 * range, or unscheduled ones, and it upserts, deletes and downloads their details. It also serves
 * order, quote and merged status lists and status changes, plus linked quotes, states, contacts,
 * schedules and follow-ups.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Utils;

namespace Veltenex.Mobile.Core.Managers.WorkOrder;

public interface IWorkOrderManager
{
    Task<Entities.WorkOrder> GetWorkOrderAsync(Guid orderId);
    Task<IEnumerable<Entities.WorkOrder>> GetWorkOrdersAsync();
    Task<IEnumerable<Entities.WorkOrder>> GetWorkOrdersByDateAsync(DateTimeRange schedDatesUtc);
    Task<IEnumerable<Entities.WorkOrder>> GetWorkOrdersWithoutScheduleAsync();
    Task UpsertWorkOrdersAsync(List<Entities.WorkOrder> workOrders);
    Task DeleteWorkOrdersAsync(List<Entities.WorkOrder> workOrders);
    Task DownloadWorkOrdersDetailAsync(List<Guid> workOrderIds);
    /// <summary>
    /// Returns whether a cached history-item model exists for orderId and, when it does, hands it
    /// out through cachedOrder without awaiting anything.
    /// </summary>
    bool TryGetWorkOrderHistoryItemCachedModel(Guid orderId, out Entities.WorkOrder cachedOrder);
    Task<Entities.WorkOrder> GetWorkOrderAsHistoryItemAsync(Guid orderId);
    Task<List<OrdSts>> GetAllOrderStatusesAsync();
    Task<List<OrdSts>> GetAllQuoteStatusesAsync();
    Task<List<OrdSts>> GetMergedStatusesAsync();
    Task<List<OrdSts>> GetOrderStatusesAsync(Guid orderId);
    Task<OrdSts> UpdateOrderStatusAsync(Guid orderId, Guid statusId);
    Task<Entities.WorkOrder[]> GetLinkedQuotesAsync(Guid orderId);
    string[] GetStates();
    Task UpsertOrderContactAsync(Guid orderId, OrderContact contact);
    Task ClearOrderSchedulesAsync(Guid orderId);
    Task AddOrderQuoteScheduleAsync(Guid orderId, DateTime startTimeUtc);
    Task<Guid> CreateFollowUpOrderOrQuoteAsync(Guid orderId, bool isOrder, WorkType workType, Department department, string request, bool copySystems, List<Detail> items, Schedule schedule);
    Task<DateTime?> GetClosestScheduledDate(Entities.WorkOrder order);
}
