/*
 * Manages the line items (details) of work orders, together with the lookup lists and catalog
 * search used to pick them. Reads go through DbProxy, the local store, while catalog search,
 * pricing and inventory come from ItemsProxy on the server. Add, update and remove each change the
 * work order in the local store first, then send the change to the server, then publish an
 * OrderUpdatedMessage on the bus so listeners can refresh. Warehouse inventory is cached locally
 * per item number and refetched once it is older than 20 minutes, but only while connected. The
 * DTO classes at the end carry search results and price-check outcomes to callers.
 */
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Response.Warehouse;
using Veltenex.Mobile.Core.Managers.PurchaseOrders;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Items
{
    /// <summary>
    /// The [Inject] properties below are set through property injection, so they are null until
    /// injection has run and must not be used from a constructor.
    /// </summary>
    public class ItemsManager : SMBaseManager, IItemsManager
    {
        #region Supervisor

        [Inject]
        public ItemsProxy ItemsProxy { get; set; }

        [Inject]
        public RunWithConnectivityVeltenex RunWithConnectivity { get; set; }

        [Inject]
        public global::Mobile.Core.Bus.BusManager BusManager { get; set; }


        [Inject]
        public IConnectivityStatus ConnectivityStatus { get; set; }


        [Inject]
        public IPurchaseOrdersManager PurchaseOrdersManager { get; set; }
        #endregion

        #region Public methods

        public async Task<List<Detail>> GetItemsAsync(Guid id)
        {
            var workOrder = await DbProxy.GetWithChildrenAsync<Entities.WorkOrder>(id);
            return workOrder.Details;
        }

        public Task<IEnumerable<Employee>> GetEmployeesAsync()
        {
            return DbProxy.AllWithChildrenAsync<Employee>();
        }

        public Task<IEnumerable<JobGroups>> GetJobsAsync()
        {
            return DbProxy.AllWithChildrenAsync<JobGroups>();
        }

        public Task<IEnumerable<WareHouse>> GetWarehousesAsync()
        {
            return DbProxy.AllWithChildrenAsync<WareHouse>();
        }

        public bool TryGetWarehouseInventoryCachedModel(string itemNo, out WarehouseInventoryModel cachedModel)
        {
            cachedModel = DbProxy.Where<WarehouseInventoryModel>(model => model.ItemNo == itemNo).FirstOrDefault();

            return cachedModel != null;
        }

        /// <summary>
        /// Returns inventory for one item, cache first. Example: a cached model created 5 minutes
        /// ago is returned as is. One created 25 minutes ago is also returned while offline, even
        /// though it is stale. If it is 25 minutes old and the device is connected, it is deleted
        /// and a fresh list is fetched and saved. With no cached model, the list is always fetched,
        /// even when offline.
        /// </summary>
        public async Task<WarehouseInventory[]> GetWarehouseInventoryListAsync(string itemNo)
        {
            if (TryGetWarehouseInventoryCachedModel(itemNo, out WarehouseInventoryModel cachedModel))
            {
                if ((DateTime.UtcNow - cachedModel.Created).TotalMinutes <= 20 || !ConnectivityStatus.IsConnected())
                {
                    return cachedModel.WarehouseInventoryList;
                }

                // The stale row is deleted before the refetch, so
                // TryGetWarehouseInventoryCachedModel keeps finding at most one model per item
                // number, as long as nothing else saves one.
                await DbProxy.DeleteWithChildrenAsync<WarehouseInventoryModel>(cachedModel);
            }

            return await GetAndSaveWarehouseInventoryListAsync(itemNo);
        }

        public Task<IEnumerable<ItPriCat>> GetPrimaryCategories()
        {
            return DbProxy.AllWithChildrenAsync<ItPriCat>();
        }

        public Task<IEnumerable<ItSubCat>> GetSubCategories()
        {
            return DbProxy.AllWithChildrenAsync<ItSubCat>();
        }

        public Task<IEnumerable<SystemManufacturer>> GetManufacturers()
        {
            return DbProxy.AllWithChildrenAsync<SystemManufacturer>();
        }

        public async Task<Detail> GetDetailItemAsync(Guid workOrderId, Guid detailId)
        {
            var workOrder = await DbProxy.GetWithChildrenAsync<Entities.WorkOrder>(workOrderId);

            return workOrder.Details.FirstOrDefault(detail => detail.Id == detailId);
        }

        /// <summary>
        /// Returns quietly if the work order or the detail does not exist, so nothing is sent to
        /// the server and no message is published in that case.
        /// </summary>
        public async Task RemoveDetailItemAsync(Guid workOrderId, Guid detailId)
        {
            var workOrder = (await DbProxy.WhereAsync<Entities.WorkOrder>(w => w.Id == workOrderId)).FirstOrDefault();
            if (workOrder == null)
                return;

            // RemoveAll only changes the in-memory list, and its count tells whether the detail
            // was there. The removal reaches the store only when the work order is saved below.
            if (workOrder.Details.RemoveAll(d => d.Id == detailId) <= 0)
                return;

            // A purchase order line can point back at this detail. Its order references are
            // cleared so the line stays on the PO but no longer refers to a detail that is being
            // deleted.
            var linkedPo = await PurchaseOrdersManager.GetPoLinkedToWorkOrderDetail(workOrderId, detailId);
            var poDetail = linkedPo?.Details.FirstOrDefault(poDetail => poDetail.OrderDetId == detailId);
            var updateLinkedPo = false;
            if (poDetail != null)
            {
                poDetail.OrderDetId = null;
                poDetail.OrderId = null;
                poDetail.OrderNo = null;
                poDetail.ScheduleDate = null;

                updateLinkedPo = true;
            }


            // Saving the work order and the unlinked PO in one transaction means the detail
            // removal and the PO unlink are stored together or not at all.
            await DbProxy.RunInTransactionAsync(() =>
            {
                DbProxy.SaveWithChildren(workOrder);

                if (updateLinkedPo)
                {
                    DbProxy.SaveWithChildren(linkedPo);
                }
            });

            // The server call comes only after the local commit. If it fails, the local removal
            // has already been stored and neither message is published.
            await ItemsProxy.RemoveItemAsync(detailId);

            BusManager.Publish(new Veltenex.Mobile.Core.ViewModels.Order.OrderUpdatedMessage(this, workOrderId));

            // The purchase-orders message is published even when no PO line was unlinked.
            BusManager.Publish(new Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders.PurchaseOrdersUpdatedMessage(this));
        }

        /// <summary>
        /// An itemType of None becomes an empty type string, which is passed on to the server as
        /// is. Results whose Type string GetSearchType does not recognize are left out, so the list
        /// can be shorter than the server response.
        /// </summary>
        public async Task<List<SearchItemDTO>> SearchAsync(string itemNo = "", string searchStr = "", string primaryCategory = "", string subCategory = "", string manufacturer = "", SearchItemType itemType = SearchItemType.None)
        {
            string type = GetSearchTypeString(itemType);
            SearchResponse[] response = await ItemsProxy.SearchAsync(itemNo, searchStr, primaryCategory, subCategory, manufacturer, type);

            List<SearchItemDTO> searchResults = new List<SearchItemDTO>();
            foreach (var item in response)
            {
                SearchItemType? searchItemType = GetSearchType(item.Type);
                if (searchItemType != null)
                {
                    var searchItem = new SearchItemDTO
                    {
                        Id = item.Id,
                        ItemNo = item.ItemNo,
                        Description = item.Desc,
                        Type = searchItemType.Value,
                        ComponentCalculation = GetCalculationType(item.PriceOp),

                        FrlPrcad = item.FrlPrcad,
                        FrlPrcot = item.FrlPrcot,
                        FrlPrcota = item.FrlPrcota,
                        FrlPrcpr = item.FrlPrcpr,
                        FrlPrcsa = item.FrlPrcsa,
                        FrlPrcsaa = item.FrlPrcsaa,

                        MinordQty = item.MinordQty,

                        Retail = item.Retail,

                        Components = GetSearchComponents(item.ChildItems),

                        Cost = item.Cost,
                        VendPrcs = item.VendPrcs
                    };

                    searchResults.Add(searchItem);
                }
            }

            return searchResults;
        }

        /// <summary>
        /// The new detail gets a fresh Id, and each component becomes its own Detail with a new Id.
        /// All the component details share one new GroupId string, while the parent keeps whatever
        /// GroupId it came with. Component details get an empty WhId and null job and system. A
        /// null components array makes Select throw before anything is saved.
        /// </summary>
        public async Task AddItemsDetailsAsync(Guid workOrderId, Detail detailItem, SearchItemComponentDTO[] components)
        {
            var order = (await DbProxy.WhereAsync<Entities.WorkOrder>(w => w.Id == workOrderId)).FirstOrDefault();
            if (order == null)
            {
                Logger.Warn($"No order found for order id {workOrderId}");
                return;
            }
            detailItem.Id = Guid.NewGuid();
            List<Detail> details = new List<Detail>() { detailItem };
            var groupId = Guid.NewGuid().ToString();
            decimal totalExtendedPrice = detailItem.Extended;
            // Select is lazy, but AddRange enumerates it at once, so totalExtendedPrice has summed
            // every component by the next statement.
            details.AddRange(components.Select(item =>
            {
                var extendedPrice = item.ExtendedPrice;
                totalExtendedPrice += extendedPrice;

                return new Detail()
                {
                    Id = Guid.NewGuid(),
                    ItemGuid = item.Id,
                    ItemNo = item.ItemNo,
                    Desc = item.Description,
                    QtyOrd = (double)item.Quantity,
                    Type = item.Type,
                    GroupId = groupId,
                    WhId = string.Empty,
                    JobGuid = null,
                    SystemId = null,
                    Price = item.Price,
                    Extended = extendedPrice,
                };
            }));

            Console.WriteLine(totalExtendedPrice);

            order.Details.AddRange(details);
            await DbProxy.SaveWithChildrenAsync(order);

            // Only the newly created details are sent to the server, not the whole order.
            await ItemsProxy.UpdateDetailItemAsync(workOrderId, details.ToArray());

            BusManager.Publish(new Veltenex.Mobile.Core.ViewModels.Order.OrderUpdatedMessage(this, workOrderId));

        }

        /// <summary>
        /// First throws if the order has no detail with detailId, and that happens before anything
        /// is saved. When the order itself is missing, the method returns HasNewPrice false without
        /// changing anything.
        /// </summary>
        public async Task<UpdateDetailItemDTO> UpdateDetailItemAsync(Guid workOrderId, Guid detailId, Detail updateModel, bool checkForNewPrice)
        {
            var order = (await DbProxy.WhereAsync<Entities.WorkOrder>(w => w.Id == workOrderId)).FirstOrDefault();
            if (order == null)
            {
                return new UpdateDetailItemDTO()
                {
                    HasNewPrice = false
                };
            }

            var detailToUpdate = order.Details.First(n => n.Id == detailId);

            // Only these fields are copied from updateModel. Fields such as ItemNo, Type and
            // GroupId keep their stored values.
            detailToUpdate.BillableDuration = updateModel.BillableDuration;
            detailToUpdate.TotalTime = updateModel.TotalTime;
            detailToUpdate.Desc = updateModel.Desc;
            detailToUpdate.EmpId = updateModel.EmpId;
            detailToUpdate.Extended = updateModel.Extended;
            detailToUpdate.JobGuid = updateModel.JobGuid;
            detailToUpdate.Price = updateModel.Price;
            detailToUpdate.QtyOrd = updateModel.QtyOrd;
            detailToUpdate.StartDateTime = updateModel.StartDateTime;
            detailToUpdate.StopDateTime = updateModel.StopDateTime;
            detailToUpdate.SystemId = updateModel.SystemId;
            detailToUpdate.WhId = updateModel.WhId;

            await DbProxy.SaveWithChildrenAsync(order);

            await ItemsProxy.UpdateDetailItemAsync(workOrderId, new[] { detailToUpdate });

            BusManager.Publish(new Veltenex.Mobile.Core.ViewModels.Order.OrderUpdatedMessage(this, workOrderId));

            // A server price check is done only when the caller asks for it and the detail is
            // stock, non-stock, labor or service. Other kinds return HasNewPrice false right after
            // the save.
            var hasPromptForNewPriceMode = detailToUpdate.IsStock() || detailToUpdate.IsNonStock() || detailToUpdate.IsLabor() || detailToUpdate.IsService();
            if (!checkForNewPrice || !hasPromptForNewPriceMode)
            {
                return new UpdateDetailItemDTO()
                {
                    HasNewPrice = false
                };
            }

            // The quantity is cast to int, so a QtyOrd of 2.7 is priced as 2.
            var newPrice = await RunWithConnectivity.RunWithGifLoadingAnimation(() => ItemsProxy.UpdatePricingAsync(workOrderId.ToString(), detailToUpdate.ItemNo, (int)detailToUpdate.QtyOrd));

            // The new price is compared with the price the caller sent. Example: sent 10 and
            // server 12 gives HasNewPrice true and NewPriceValue 12. Server 10 or 0 gives false,
            // so a zero from the server never counts as a new price.
            return new UpdateDetailItemDTO()
            {
                HasNewPrice = newPrice != updateModel.Price && newPrice != decimal.Zero,
                NewPriceValue = newPrice
            };
        }

        #endregion

        #region Private

        /// <summary>
        /// Maps the server's type text to SearchItemType. Matching is exact and case-sensitive, and
        /// any other text gives null, which makes SearchAsync skip that result.
        /// </summary>
        private SearchItemType? GetSearchType(string type)
        {
            switch (type)
            {
                case "Stock Item":
                    return SearchItemType.StockItem;

                case "Non-stock":
                    return SearchItemType.NonStock;

                case "Labor":
                    return SearchItemType.Labor;

                case "Template":
                    return SearchItemType.Template;

                case "Flat Rate":
                    return SearchItemType.FlatRate;

                case "Service":
                    return SearchItemType.Service;

                default: return null;
            }
        }

        /// <summary>
        /// Maps the server's PriceOp text: "0" and "1" select component or template pricing, and
        /// anything else, including null, gives None.
        /// </summary>
        private ComponentCalculationType GetCalculationType(string type)
        {
            switch (type)
            {
                case "0":
                    return ComponentCalculationType.UseComponentsPrice;

                case "1":
                    return ComponentCalculationType.UseTemplatePrice;

                default: return ComponentCalculationType.None;
            }
        }

        /// <summary>
        /// Reverse of GetSearchType for the request side. None and any unlisted value give an empty
        /// string.
        /// </summary>
        private string GetSearchTypeString(SearchItemType type)
        {
            switch (type)
            {
                case SearchItemType.StockItem: return "Stock Item";
                case SearchItemType.NonStock: return "Non-stock";
                case SearchItemType.Template: return "Template";
                case SearchItemType.FlatRate: return "Flat Rate";
                case SearchItemType.Labor: return "Labor";
                case SearchItemType.Service: return "Service";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// A null list stays null, so callers of SearchItemDTO.Components must allow for null as
        /// well as an empty list. A component with no CItem gets null Description and Type and a
        /// Price of 0.
        /// </summary>
        private List<SearchItemComponentDTO> GetSearchComponents(List<SearchRepsonseComponents> components)
        {
            if (components == null) return null;

            return components.Select(item =>
            {
                return new SearchItemComponentDTO
                {
                    ItemNo = item.CItemNo,
                    Quantity = item.Qty,
                    Description = item.CItem?.Desc,
                    Type = item.CItem?.Type,
                    Price = item.CItem?.Retail ?? 0,
                };
            }).ToList();
        }

        /// <summary>
        /// Fetches from the server and saves the result as a new WarehouseInventoryModel. The cache
        /// timestamp comes from the model, so the 20-minute window is measured from that value.
        /// </summary>
        private async Task<WarehouseInventory[]> GetAndSaveWarehouseInventoryListAsync(string itemNo)
        {
            var warehouseInventoryList = await ItemsProxy.GetWarehouseInventoryAsync(itemNo);
            var model = new WarehouseInventoryModel(itemNo, warehouseInventoryList);

            await DbProxy.SaveWithChildrenAsync(model);

            return warehouseInventoryList;
        }
        #endregion
    }

    /// <summary>
    /// Result of UpdateDetailItemAsync. NewPriceValue is only set when a server price check ran,
    /// and stays 0 otherwise.
    /// </summary>
    public class UpdateDetailItemDTO
    {
        public bool HasNewPrice { get; set; }
        public decimal NewPriceValue { get; set; }
    }

    /// <summary>
    /// One catalog search result as built by SearchAsync. Type is always a recognized kind, because
    /// unrecognized results are dropped.
    /// </summary>
    public class SearchItemDTO
    {
        public Guid? Id { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public decimal Retail { get; set; }
        public decimal Cost { get; set; }
        public decimal MinordQty { get; set; }
        public decimal FrlPrcsa { get; set; }
        public decimal FrlPrcsaa { get; set; }
        public decimal FrlPrcpr { get; set; }
        public decimal FrlPrcad { get; set; }
        public decimal FrlPrcot { get; set; }
        public decimal FrlPrcota { get; set; }
        public SearchItemType Type { get; set; }
        public VendorPriceBookEntry[] VendPrcs { get; set; }
        public ComponentCalculationType ComponentCalculation { get; set; }
        public List<SearchItemComponentDTO> Components { get; set; }
    }

    /// <summary>
    /// A child item of a search result. AddItemsDetailsAsync turns each one into a grouped Detail,
    /// copying Id, ItemNo, Description, Quantity, Type, Price and ExtendedPrice.
    /// </summary>
    public class SearchItemComponentDTO
    {
        public Guid Id { get; set; }
        public string ItemNo { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// AddItemsDetailsAsync stores this value as the component detail's Extended amount, while
        /// GetSearchComponents does not set it.
        /// </summary>
        public decimal ExtendedPrice { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
    }
}
