/*
 * Manages purchase orders: listing them for a selected local date, checking whether the user may
 * view one, and loading, refreshing, creating and editing them. It also reads the attached photo,
 * the available statuses and the order linked to a work order line. Creating and editing both take
 * lines as PoDetailBlueprint arrays and the photo as a local path; only creating takes a vendor.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

namespace Veltenex.Mobile.Core.Managers.PurchaseOrders;

public interface IPurchaseOrdersManager
{
    Task<PurchaseOrderWrapper[]> GetPurchaseOrders(DateTime selectedDateLocal);
    Task<bool> PurchaseOrderCanBeViewedByUser(Guid poId);
    Task<PurchaseOrder> GetPurchaseOrderAsync(Guid purchaseOrderId);
    Task<PurchaseOrderDocLink> GetAttachedPhoto(Guid poId);
    Task<PurchaseOrderSts[]> GetPoAvailableStatuses();
    Task RefreshPurchaseOrderAsync(Guid guid);
    Task CreateNewPurchaseOrderAsync(Vendor vendor, Department department, WareHouse warehouse, string status, string photoLocalPath, string request, PoDetailBlueprint[] items);
    Task EditPurchaseOrderAsync(Guid poId, Department department, WareHouse warehouse, string status, string photoLocalPath, string request, PoDetailBlueprint[] items);
    Task<PurchaseOrder> GetPoLinkedToWorkOrderDetail(Guid workOrderId, Guid workOrderDetailId);
}
