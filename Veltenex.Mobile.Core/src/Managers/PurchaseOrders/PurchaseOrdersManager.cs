/*
 * Keeps a local database of purchase orders in step with the server and builds the list shown for
 * a selected day. GetPurchaseOrders first refreshes the local copy, then reads the stored orders
 * that the logged-in employee entered or that have an item scheduled in the day's range. It drops
 * orders whose status is not a mobile status and wraps the rest with vendor and work order names.
 * Creating or editing an order saves the order and the touched work orders in one local
 * transaction, then posts the change and any photo to the server, then publishes bus messages.
 * Work order items are linked by setting a purchase order id and number on them, and unlinked by
 * clearing both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.PurchaseOrders;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.Order.Items;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Messages;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.PurchaseOrders
{
    public class PurchaseOrdersManager : SMBaseManager, IPurchaseOrdersManager
    {
        /// <summary>
        /// Server calls for listing, detail, saving and photo upload all go through this proxy.
        /// </summary>
        [Inject]
        public required PurchaseOrdersProxy PurchaseOrdersProxy { get; set; }

        /// <summary>
        /// Holds the flag that forces today's orders to be downloaded again;
        /// GetOrDownloadPurchaseOrdersAsync reads it and clears it.
        /// </summary>
        [Inject]
        public required ISmSessionStorage SmSessionStorage { get; set; }

        [Inject]
        public required IWorkOrderManager WorkOrderManager { get; set; }

        [Inject]
        public required ILookUpManager LookUpManager { get; set; }

        /// <summary>
        /// Receives the update messages published at the end of a create or edit.
        /// </summary>
        [Inject]
        public required global::Mobile.Core.Bus.BusManager BusManager { get; set; }

        /// <summary>
        /// Copies a picked photo into the order's document folder and reads the copy back as bytes
        /// for upload.
        /// </summary>
        [Inject]
        public required global::Mobile.Core.Utilities.ICoreDocumentFilesystemManager FilesystemManager { get; set; }

        /// <summary>
        /// Returns the wrappers for one local day, newest entry time first, or an empty array when
        /// nothing qualifies. Example: for today with the re-download flag clear and orders already
        /// stored, no server call is made; for any other day the range is downloaded every time
        /// before the local read.
        /// </summary>
        public async Task<PurchaseOrderWrapper[]> GetPurchaseOrders(DateTime selectedDateLocal)
        {
            // The download and the local filter both use this same range.
            DateTimeRange schedDatesUtc = DateTimeRange.Create(selectedDateLocal);

            // ReSharper disable once PossibleNullReferenceException
            if (selectedDateLocal.Date == DateTime.Now.Date)
            {
                await GetOrDownloadPurchaseOrdersAsync(schedDatesUtc);
            }
            else
            {
                await DownloadPurchaseOrdersAsync(schedDatesUtc);
            }

            // The list is read back from the local database, so a failed download, which is logged
            // and swallowed, still yields whatever was stored before.
            var purchaseOrders = await GetPurchaseOrdersByDateAsync(schedDatesUtc);

            if (purchaseOrders.Length == 0)
            {
                return [];
            }

            // Filter out Canceled and invoiced POs
            var allStatuses = (await DbProxy.AllWithChildrenAsync<PurchaseOrderSts>()).ToArray();
            purchaseOrders = purchaseOrders.Where(po => DoesPoHaveEligibleStatus(po, allStatuses)).ToArray();

            if (purchaseOrders.Length == 0)
            {
                return [];
            }

            // Vendors and work orders are fetched only when at least one order survives the
            // filter, and only once for the whole list.
            var vendors = await LookUpManager.GetVendorsAsync();
            var allWorkOrders = await WorkOrderManager.GetWorkOrdersAsync();

            return purchaseOrders
                .OrderByDescending(po => po.DtIn)
                .Select(po => CreatePoWrapper(po, vendors, allWorkOrders))
                .ToArray();
        }

        /// <summary>
        /// False both when the order is not stored locally and when its status is missing from the
        /// status table or is not a mobile status.
        /// </summary>
        public async Task<bool> PurchaseOrderCanBeViewedByUser(Guid poId)
        {
            var purchaseOrder = await GetPurchaseOrderAsync(poId);

            if (purchaseOrder == null)
            {
                return false;
            }

            // Filter out Canceled and invoiced POs
            var allStatuses = (await DbProxy.AllWithChildrenAsync<PurchaseOrderSts>()).ToArray();

            return DoesPoHaveEligibleStatus(purchaseOrder, allStatuses);
        }

        public async Task<PurchaseOrder> GetPurchaseOrderAsync(Guid purchaseOrderId)
        {
            return await DbProxy.GetWithChildrenAsync<PurchaseOrder>(purchaseOrderId);
        }

        /// <summary>
        /// Returns the first link for the order, or null; ProcessPhotoUpdates reuses that first
        /// link instead of adding another.
        /// </summary>
        public async Task<PurchaseOrderDocLink> GetAttachedPhoto(Guid poId)
        {
            return await DbProxy.FirstOrDefaultAsync<PurchaseOrderDocLink>(link => link.PoId == poId);
        }

        /// <summary>
        /// Status names are matched case-insensitively, and an order whose status is not in the
        /// table counts as not eligible. Example: status "open" matches a row named "Open", and the
        /// result then depends on IsMobilePurchaseOrderStatus for that row.
        /// </summary>
        private static bool DoesPoHaveEligibleStatus(PurchaseOrder purchaseOrder, PurchaseOrderSts[] allStatuses)
        {
            var poStatusName = purchaseOrder.Status;
            var poStatus = allStatuses.FirstOrDefault(s => s.Status.Equals(poStatusName, StringComparison.InvariantCultureIgnoreCase));

            return poStatus != null && poStatus.IsMobilePurchaseOrderStatus();
        }

        public async Task<PurchaseOrderSts[]> GetPoAvailableStatuses()
        {
            // The statuses offered for selection follow CanBeSelected, a separate rule from the
            // eligibility filter used for listing.
            return (await DbProxy.AllWithChildrenAsync<PurchaseOrderSts>()).Where(s => s.CanBeSelected()).ToArray();
        }

        /// <summary>
        /// Fetches one order's details from the server and upserts them locally; a null response
        /// leaves the local copy untouched.
        /// </summary>
        public async Task RefreshPurchaseOrderAsync(Guid guid)
        {
            var apiResponse = await PurchaseOrdersProxy.GetPurchaseOrderDetailsAsync(guid);

            if (apiResponse == null)
            {
                Logger.Warn($"No details for PO {guid}, returning");
                return;
            }

            await UpdatePurchaseOrderFromDetailAsync(apiResponse);
        }

        /// <summary>
        /// Steps run in this order: build the local entity, link work order items, save both
        /// locally, post to the server, handle the photo, then publish messages. If the server call
        /// throws, the local save has already happened and no messages are sent.
        /// </summary>
        public async Task CreateNewPurchaseOrderAsync(Vendor vendor, Department department, WareHouse? warehouse, string status, string? photoLocalPath,
            string? request, PoDetailBlueprint[] items)
        {
            // EnteredBy is the logged-in employee, which also makes the new order appear in that
            // employee's list for any selected day.
            var currentUser = await LookUpManager.GetLoggedEmployeesAsync();

            DateTime utcNow = DateTime.UtcNow;
            // The id is generated on the device and sent as the server header id, so the local and
            // server records share it.
            Guid poId = Guid.NewGuid();

            // The local entity stores business codes (VendorId, department Code, WhId), while the
            // server parameter below sends the Id properties of the same objects. SubTotal is the
            // sum of the items' Extended values, so an empty item array gives zero.
            PurchaseOrder newPo = new PurchaseOrder
            {
                Id = poId,
                VendorId = vendor.VendorId,
                DeptId = department.Code,
                ShiptoWh = warehouse?.WhId,
                Type = "PO",
                Request = request, 
                Status = status,
                DtIn = utcNow,
                EnteredBy = currentUser.EmpId,
                SubTotal = items.Sum(poi => poi.Extended),
                Details = items.Select(i => new PurchaseOrderItem
                {
                    Id = i.Id,
                    ItemNo = i.ItemNo,
                    Desc = i.Desc,
                    QtyOrd = i.Qty,
                    Cost = i.Price,
                    ItemGuid = i.ItemTemplateId,
                    Extended = i.Extended,
                    Type = i.Type,
                    OrderId = i.OrderId,
                    OrderNo = i.OrderNo,
                    OrderDetId = i.OrderDetId,
                    DateChng = utcNow,
                    ScheduleDate = i.ScheduleDate,
                    JobGuid = i.JobId
                }).ToList()
            };

            // No PO number exists yet, so linked work order items get the order id and a null
            // number.
            var (workOrders, itemsToNotify) = await GetLinkedEntitiesForNewPo(items, poId, null);

            // The order and its work orders are saved in one transaction, so neither is stored if
            // a save inside it fails.
            await DbProxy.RunInTransactionAsync(() =>
            {
                DbProxy.SaveWithChildren(newPo);
                DbProxy.SaveWithChildren(workOrders);
            });


            var savePoParam = new CreatePurchaseOrderParameter
            {
                PoHdr = new CreatePurchaseOrderHeader
                {
                    Id = poId,
                    VendorId = vendor.Id,
                    ShiptoWh = warehouse?.Id,
                    Request = request,
                    Status = status,
                    DtIn = utcNow,
                    DeptId = department.Id,
                },
                PoDets = items.Select(i =>
                    new PurchaseOrderItemParameter
                    {
                        Id = i.Id,
                        QtyOrd = i.Qty,
                        ItemGuid = i.ItemTemplateId,
                        DateChng = utcNow,
                        OrderId = i.OrderId,
                        OrderDetId = i.OrderDetId,
                        JobGuid = i.JobId,
                        Cost = i.Price,
                        Extended = i.Extended
                    }).ToArray()
            };

            // The header is posted before the photo, so SavePhoto later sends its file for an
            // order id the server has already received.
            await PurchaseOrdersProxy.SaveNewPurchaseOrder(savePoParam);

            await ProcessPhotoUpdates(poId, photoLocalPath);

            // One message is sent per linked work order item, including items whose work order or
            // detail was not found locally.
            foreach (var workOrderItemId in itemsToNotify)
            {
                BusManager.Publish(new WorkOrderItemLinkedToPurchaseOrderMessage(workOrderItemId, newPo, this));
            }

            BusManager.Publish(new PurchaseOrdersUpdatedMessage(this));
            BusManager.Publish(new ItemsUpdatedMessage(this));
        }

        /// <summary>
        /// A null path deletes every stored link for the order. Otherwise the file is copied into
        /// the order's documents, the existing link or a new one is pointed at the copy, the bytes
        /// are uploaded, and the link is saved last, so a failing upload leaves the previously
        /// stored link unchanged. Passing a path on edit copies and uploads the file again.
        /// </summary>
        private async Task ProcessPhotoUpdates(Guid poId, string? photoLocalPath)
        {
            // First check the existing photo link to see if we might be replacing it
            PurchaseOrderDocLink? photoLink = await DbProxy.FirstOrDefaultAsync<PurchaseOrderDocLink>(l => l.PoId == poId);

            if (photoLocalPath == null)
            {
                // If there was a local link then we need to delete it (if not no need to do anything)
                if (photoLink != null)
                {
                    await DbProxy.DeleteWhereAsync<PurchaseOrderDocLink>(l => l.PoId == poId);
                }

                return;
            }

            // The name is taken from the source path before the path is replaced by the copy's
            // path, and is reused as the upload file name.
            string fileName = Path.GetFileName(photoLocalPath);

            photoLocalPath = FilesystemManager.SaveNewFileToOrderDocuments(poId, photoLocalPath, fileName);

            // At this point if there is a photoLocalPath then we need to update the link
            if (photoLink != null)
            {
                photoLink.LocalFilePath = photoLocalPath;
            }
            else
            {
                photoLink = new PurchaseOrderDocLink
                {
                    Id = Guid.NewGuid(),
                    PoId = poId,
                    LocalFilePath = photoLocalPath
                };
            }

            // The uploaded bytes are read from the copy, not from the original path.
            var fileContent = FilesystemManager.ReadFileAsData(photoLocalPath);
            await PurchaseOrdersProxy.SavePhoto(poId, fileName, fileContent);
            await DbProxy.SaveAsync(photoLink);
        }

        /// <summary>
        /// Only blueprints carrying both an order id and an order detail id count. Each such detail
        /// id goes to the notify list even if its work order or detail is not found, while the work
        /// order list only gets entries whose detail was found. A work order is added once per
        /// found detail. Example: two items on work order W with details D1 and D2 give notify [D1,
        /// D2] and work orders [W, W], both the same instance.
        /// </summary>
        private async Task<(List<Entities.WorkOrder>, List<Guid>)> GetLinkedEntitiesForNewPo(PoDetailBlueprint[] items, Guid poId, string? poNumber)
        {
            List<Entities.WorkOrder> workOrders = new List<Entities.WorkOrder>();
            List<Guid> itemsToNotify = new List<Guid>();

            foreach (var poDetailBlueprint in items)
            {
                if (poDetailBlueprint.OrderId != null && poDetailBlueprint.OrderDetId != null)
                {
                    itemsToNotify.Add(poDetailBlueprint.OrderDetId.Value);
                    Entities.WorkOrder? workOrder = await GetWorkOrderFromDbOrCache(workOrders, poDetailBlueprint.OrderId.Value);
                    var detail = workOrder?.Details.FirstOrDefault(d => d.Id == poDetailBlueprint.OrderDetId);

                    if (detail != null)
                    {
                        detail.PoHdrGuid = poId;
                        detail.PoNo = poNumber;
                        workOrders.Add(workOrder!);
                    }
                }
            }

            return (workOrders, itemsToNotify);
        }

        /// <summary>
        /// Looks in the list being built first, so all link changes for one work order land on a
        /// single instance; only on a miss is the work order manager asked.
        /// </summary>
        private async Task<Entities.WorkOrder?> GetWorkOrderFromDbOrCache(List<Entities.WorkOrder> workOrdersToUpdate, Guid workOrderId)
        {
            Entities.WorkOrder? workOrderToReturn = workOrdersToUpdate.FirstOrDefault(wo => wo.Id == workOrderId);

            return workOrderToReturn ?? await WorkOrderManager.GetWorkOrderAsync(workOrderId);
        }

        /// <summary>
        /// Does nothing when the order is not stored locally. It captures the old header values so
        /// that only changed fields are sent, finds removed items by comparing the old details with
        /// the new blueprints, and then follows the same save, post, photo and notify order as
        /// creation, adding unlink messages for removed items.
        /// </summary>
        public async Task EditPurchaseOrderAsync(Guid poId, Department department, WareHouse? warehouse, string status, string? photoLocalPath,
            string? request, PoDetailBlueprint[] items)
        {
            DateTime utcNow = DateTime.UtcNow;

            var poToEdit = await GetPurchaseOrderAsync(poId);

            if (poToEdit != null)
            {
                var oldDeptId = poToEdit.DeptId;
                var oldShipToWhId = poToEdit.ShiptoWh;
                var oldRequest = poToEdit.Request;
                var oldStatus = poToEdit.Status;

                // Before all this, store the deleted POs so that we can then delete them via API and update the work orders
                PoDetailBlueprint[] deletedItems = poToEdit.Details.Select(d => (PoDetailBlueprint)d).Except(items).ToArray();

                // VendorId and EnteredBy are left as they were; an edit does not change them.
                poToEdit.DeptId = department.Code;
                poToEdit.ShiptoWh = warehouse?.WhId;
                poToEdit.Request = request;
                poToEdit.Status = status;

                poToEdit.SubTotal = items.Sum(poi => poi.Extended);
                // Details are replaced as a whole by the new blueprints, and every item's DateChng
                // is set to now.
                poToEdit.Details = items.Select(i => new PurchaseOrderItem
                {
                    Id = i.Id,
                    ItemNo = i.ItemNo,
                    Desc = i.Desc,
                    QtyOrd = i.Qty,
                    Cost = i.Price,
                    Type = i.Type,
                    ItemGuid = i.ItemTemplateId,
                    Extended = i.Extended,
                    OrderId = i.OrderId,
                    OrderNo = i.OrderNo,
                    OrderDetId = i.OrderDetId,
                    DateChng = utcNow,
                    ScheduleDate = i.ScheduleDate,
                    JobGuid = i.JobId
                }).ToList();

                // The stored PoNo is passed, so linked work order items get the number as well as
                // the id.
                var (workOrders, itemsToNotify, itemsToRemove) = await GetLinkedEntitiesForExistingPo(items, deletedItems, poId, poToEdit.PoNo);

                await DbProxy.RunInTransactionAsync(() =>
                {
                    DbProxy.SaveWithChildren(poToEdit);
                    DbProxy.SaveWithChildren(workOrders);
                });

                // Each header field is null when unchanged; change detection compares local codes,
                // while the value sent for department and warehouse is the matching Id.
                var updatePoParam = new EditPurchaseOrderParameter
                {
                    PoHdr = new EditPurchaseOrderHeader
                    {
                        Id = poId,
                        DeptId = GetParameterToUpdate(oldDeptId, department.Code, department.Id.ToString()),
                        ShiptoWh = GetParameterToUpdate(oldShipToWhId, warehouse?.WhId, warehouse?.Id.ToString()),
                        Request = GetParameterToUpdate(oldRequest, request, request),
                        Status = GetParameterToUpdate(oldStatus, status, status),
                    },
                    PoDets = items.Select(i =>
                        new PurchaseOrderItemParameter
                        {
                            Id = i.Id,
                            QtyOrd = i.Qty,
                            ItemGuid = i.ItemTemplateId,
                            DateChng = utcNow,
                            OrderId = i.OrderId,
                            OrderDetId = i.OrderDetId,
                            JobGuid = i.JobId,
                            Cost = i.Price,
                            Extended = i.Extended
                        }).ToArray()
                };

                var deletedItemGuids = deletedItems.Select(i => i.Id).ToArray();
                await PurchaseOrdersProxy.SaveUpdatedPurchaseOrder(updatePoParam, deletedItemGuids);

                await ProcessPhotoUpdates(poId, photoLocalPath);

                foreach (var workOrderItemId in itemsToNotify)
                {
                    BusManager.Publish(new WorkOrderItemLinkedToPurchaseOrderMessage(workOrderItemId, poToEdit, this));
                }

                // A null order in the message tells listeners that the item is no longer linked.
                foreach (var workOrderItemId in itemsToRemove)
                {
                    BusManager.Publish(new WorkOrderItemLinkedToPurchaseOrderMessage(workOrderItemId, null, this));
                }

                BusManager.Publish(new PurchaseOrdersUpdatedMessage(this));
                BusManager.Publish(new ItemsUpdatedMessage(this));
            }
        }

        /// <summary>
        /// Returns null for no change and an empty string for a cleared value. Null and empty are
        /// treated alike only when both sides are empty; otherwise the comparison is
        /// invariant-culture and case-sensitive. Examples: old "A", new "A" gives null; old "A",
        /// new null with valueToUse null gives ""; old null, new "B" with valueToUse "7" gives "7".
        /// </summary>
        private static string? GetParameterToUpdate(string? oldValue, string? newValue, string? valueToUse)
        {
            if (string.IsNullOrEmpty(oldValue) && string.IsNullOrEmpty(newValue))
            {
                // than nothing to do
                return null;
            }

            if (string.Equals(oldValue, newValue, StringComparison.InvariantCulture))
            {
                // Values didn't change, than nothing to do
                return null;
            }

            // ReSharper disable once MergeConditionalExpression
            return valueToUse == null ? string.Empty : valueToUse;
        }

        /// <summary>
        /// Gets the linked entities, including all the items that need to be notified of the connection to purchase order and the ids of the ones to be removed
        /// </summary>
        /// <param name="existingItems">items still existing for the purchase order</param>
        /// <param name="deletedItems">items now not anymore in the purchase order</param>
        /// <param name="poId">The id of the purchase order</param>
        /// <param name="poNo">The po no of the purchase order</param>
        /// <returns>A tuple of work order list to be updated, and 2 lists - one of the ids of the work order items still linked to po and one of those no longer linked</returns>
        private async Task<(List<Entities.WorkOrder>, List<Guid>, List<Guid>)> GetLinkedEntitiesForExistingPo(PoDetailBlueprint[] existingItems, PoDetailBlueprint[] deletedItems,
            Guid poId, string? poNo)
        {
            // Starts from the kept items so the unlink pass below reuses their work order
            // instances; when one work order has both kept and removed details, both changes land
            // on the same instance.
            var (workOrders, itemsToNotify) = await GetLinkedEntitiesForNewPo(existingItems, poId, poNo);
            List<Guid> itemsToRemove = new List<Guid>();

            foreach (var deletedItem in deletedItems)
            {
                // As with linking, the detail id is queued for an unlink message even if the work
                // order or detail is not found locally.
                if (deletedItem.OrderId != null && deletedItem.OrderDetId != null)
                {
                    itemsToRemove.Add(deletedItem.OrderDetId.Value);
                    Entities.WorkOrder? workOrder = await GetWorkOrderFromDbOrCache(workOrders, deletedItem.OrderId.Value);

                    var detail = workOrder?.Details.FirstOrDefault(d => d.Id == deletedItem.OrderDetId);

                    if (detail != null)
                    {
                        detail.PoHdrGuid = null;
                        detail.PoNo = null;
                        workOrders.Add(workOrder!);
                    }
                }
            }

            return (workOrders, itemsToNotify, itemsToRemove);
        }

        /// <summary>
        /// Null when the work order is unknown, the detail is not found, or the detail carries no
        /// purchase order id.
        /// </summary>
        public async Task<PurchaseOrder?> GetPoLinkedToWorkOrderDetail(Guid workOrderId, Guid workOrderDetailId)
        {
            // First get the workorder so that we know the po id (if linked)
            var workOrder = await WorkOrderManager.GetWorkOrderAsync(workOrderId);
            if (workOrder == null)
            {
                return null;
            }

            Guid? poId = workOrder.Details?.FirstOrDefault(d => d.Id == workOrderDetailId)?.PoHdrGuid;

            if (!poId.HasValue)
            {
                return null;
            }

            // The order is read from the local database only; nothing is downloaded here.
            return await DbProxy.GetWithChildrenAsync<PurchaseOrder>(poId.Value);
        }

        /// <summary>
        /// Details are grouped by work order id, giving one PoWorkOrder per group, and groups
        /// without an id or number are dropped. The vendor name is null when no vendor matches the
        /// code. Example: items for orders A, A and B plus one item with no order give two work
        /// order entries.
        /// </summary>
        private static PurchaseOrderWrapper CreatePoWrapper(PurchaseOrder po, List<Vendor> vendors, IEnumerable<Entities.WorkOrder> allWorkOrders)
        {
            Vendor? vendor = vendors.FirstOrDefault(v => v.VendorId == po.VendorId);
            var workOrders = po.Details?
                .GroupBy(d => d.OrderId)
                .Select(i => CreateWrapperForPoItem(i, allWorkOrders))
                .Where(i => i != null)
                .ToArray();

            workOrders ??= [];

            return new PurchaseOrderWrapper
            {
                Id = po.Id,
                Number = po.PoNo,
                Vendor = vendor?.Name,
                Total = po.SubTotal,
                StatusDesc = po.Status,
                WorkOrders = workOrders
            };
        }

        /// <summary>
        /// The number comes from the group's first item. When the work order is stored locally, its
        /// own number, company and work type are shown; otherwise only the item's order number is.
        /// </summary>
        private static PoWorkOrder? CreateWrapperForPoItem(IGrouping<Guid?, PurchaseOrderItem> poi, IEnumerable<Entities.WorkOrder> allWorkOrders)
        {
            (Guid? orderId, string? orderNo) = (poi.Key, poi.FirstOrDefault()?.OrderNo);

            if (orderId == null || string.IsNullOrEmpty(orderNo))
            {
                return null;
            }

            var workOrder = allWorkOrders.FirstOrDefault(wo => wo.Id == orderId);

            if (workOrder != null)
            {
                return new PoWorkOrder(workOrder.OrderNo, workOrder.Company, workOrder.WorkTypeDesc);
            }

            return new PoWorkOrder(orderNo);
        }

        /// <summary>
        /// Fetches both the scheduled list and the list added by the employee for the range, and
        /// upserts each order on its own. Any exception is logged and swallowed, so callers go on
        /// with local data, and orders saved before the failure stay saved.
        /// </summary>
        private async Task DownloadPurchaseOrdersAsync(DateTimeRange schedDatesUtc)
        {
            try
            {
                Logger.Info($"{nameof(PurchaseOrdersManager)}:{nameof(DownloadPurchaseOrdersAsync)} {schedDatesUtc}");
                var apiResponse = await PurchaseOrdersProxy.GetPurchaseOrdersAsync(schedDatesUtc);

                // A missing list from the server is treated as empty.
                var scheduled = apiResponse.Scheduled ?? Array.Empty<PurchaseOrderData>();
                var addedByEmployee = apiResponse.AddedByEmployee ?? Array.Empty<PurchaseOrderData>();

                foreach (var poData in scheduled)
                {
                    await UpdatePurchaseOrderFromDetailAsync(poData);
                }

                foreach (var poData in addedByEmployee)
                {
                    await UpdatePurchaseOrderFromDetailAsync(poData);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{nameof(PurchaseOrdersManager)}:{nameof(DownloadPurchaseOrdersAsync)} [{ex}]");

                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Looks up the order by header id; an existing record is updated in place through SetData,
        /// otherwise a new entity is built from the data. In both cases its children are saved with
        /// it.
        /// </summary>
        private async Task UpdatePurchaseOrderFromDetailAsync(PurchaseOrderData poData)
        {
            var checkForExistingPo = (await DbProxy.WhereAsync<PurchaseOrder>(w => w.Id == poData.PoHdr.Id)).FirstOrDefault();

            if (checkForExistingPo != null)
            {
                checkForExistingPo.SetData(poData.PoHdr, poData.PoDets);

                await DbProxy.SaveWithChildrenAsync(checkForExistingPo);
            }
            else
            {
                await DbProxy.SaveWithChildrenAsync(new PurchaseOrder(poData));
            }
        }

        /// <summary>
        /// Downloads when the session flag is set, clearing the flag once the download call
        /// returns; since download errors are swallowed, a failed download also clears it.
        /// Otherwise it downloads only when no orders are stored for the range.
        /// </summary>
        private async Task GetOrDownloadPurchaseOrdersAsync(DateTimeRange schedDatesUtc)
        {
            if (SmSessionStorage.NeedReDownloadTodayPurchaseOrderData)
            {
                await DownloadPurchaseOrdersAsync(schedDatesUtc);
                SmSessionStorage.NeedReDownloadTodayPurchaseOrderData = false;
                return;
            }

            // Any stored order for the range counts as enough, even if outdated; only an empty
            // result triggers a download.
            var dbPos = await GetPurchaseOrdersByDateAsync(schedDatesUtc);

            if (dbPos.Length == 0)
            {
                await DownloadPurchaseOrdersAsync(schedDatesUtc);
            }
        }

        /// <summary>
        /// Every stored order is loaded with its children and filtered in memory.
        /// </summary>
        private async Task<PurchaseOrder[]> GetPurchaseOrdersByDateAsync(DateTimeRange schedDatesUtc)
        {
            var allPurchaseOrders = await DbProxy.AllWithChildrenAsync<PurchaseOrder>();
            var currentUser = await LookUpManager.GetLoggedEmployeesAsync();

            return allPurchaseOrders
                .Where(po => IsPurchaseOrderEligibleForSelectedDate(po, schedDatesUtc, currentUser.EmpId!))
                .ToArray();
        }

        /// <summary>
        /// True for any order the employee entered, whatever its dates, compared
        /// case-insensitively; otherwise true only when some item's schedule date falls in the
        /// range. Example: an order entered by someone else whose items are scheduled only
        /// yesterday is left out of today's list.
        /// </summary>
        private static bool IsPurchaseOrderEligibleForSelectedDate(PurchaseOrder po, DateTimeRange schedDatesUtc, string currentUserEmpId)
        {
            if (po.EnteredBy.Equals(currentUserEmpId, StringComparison.InvariantCultureIgnoreCase))
                return true;

            if (po.Details == null)
                return false;

            return po.Details.Any(d => d.ScheduleDate.HasValue && schedDatesUtc.Contains(d.ScheduleDate.Value));
        }
    }
}
