/*
 * Edits one work order line item: quantity, warehouse, the extended price worked out from them,
 * and the item's link to a purchase order. Unsaved changes are measured against the quantity and
 * warehouse captured in LoadDataAsync. That method must run first, because it fills the warehouse
 * list, the baselines and the purchase-order state that saving, lookups and change tracking read.
 * All purchase-order link state is written in UpdateLinkedToPoFields, both at load and when a bus
 * message reports a link or unlink. Warehouse inventory opens at once from a recent cached model;
 * otherwise it is fetched under a loading flag that disables save and delete.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Extensions;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.InAppNotification;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.PurchaseOrders;
using Veltenex.Mobile.Core.Entities.Response.Warehouse;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.PurchaseOrders;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Messages;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using Veltenex.Mobile.Core.ViewModels.ViewInteractions;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.Details
{
    public class OrderItemDetailEditViewModel : BaseOrderItemDetailEditViewModel,
        IPageParameter<WorkOrderItemsDetailsParameter>
    {
        /// <summary>
        /// Raised when a previously linked item comes back unlinked, so the view can show a
        /// snackbar whose action reopens the old purchase order.
        /// </summary>
        private readonly ViewInteraction<PoUnlinkedSnackbarInfo> poUnlinkedInteraction = new();

        private OptionalResult<decimal> qtyValue;

        /// <summary>
        /// Set by InitWarehouses and read by both id lookups and dropdown-text lookups, so those
        /// depend on LoadDataAsync having run.
        /// </summary>
        private WareHouse[] Warehouses;
        /// <summary>
        /// Baselines captured at load; CheckIfHasUnsavedChanges compares the current quantity and
        /// dropdown selection against them.
        /// </summary>
        private decimal InitialQtyValue;
        private string? InitialWarehouseValue;
        /// <summary>
        /// True while the inventory fetch runs; CanSaveChanges and CanDeleteItem both return false
        /// then.
        /// </summary>
        private bool IsLoading;
        /// <summary>
        /// Header id of the linked purchase order, or null when unlinked; ViewLinkedPo opens it and
        /// OnPurchaseOrderItemLinked uses it to spot an unlink.
        /// </summary>
        private Guid? CurrentPoHdrId;

        [TinyIoC.Inject]
        public IConnectivityStatus ConnectivityStatus { get; set; }

        [TinyIoC.Inject]
        public IInAppNotificationService InAppNotificationService { get; set; }

        [TinyIoC.Inject]
        public RunWithConnectivityVeltenex RunWithConnectivity { get; set; }

        [TinyIoC.Inject]
        public IPurchaseOrdersManager PurchaseOrdersManager { get; set; }

        [TinyIoC.Inject]
        public IMobilePreferencesManager MobilePreferencesManager { get; set; }

        [TinyIoC.Inject]
        public ILogger Logger { get; set; }
        
        /// <summary>
        /// Selects which in-app banner container shows the warehouse inventory errors.
        /// </summary>
        public int ErrorBannerContainerIdentifier { private get; set; }

        public override string Title => AppStrings.ItemDetailsTitle;

        public string QuantityString => AppStrings.Qty;

        public string WarehouseString => AppStrings.Warehouse;

        public string ViewWarehouseInventoryString => AppStrings.CheckWarehouseInventoryString;

        public bool IsStock { get; protected set; }

        public OptionalResult<decimal> QtyValue
        {
            get => qtyValue;
            // User edits come through here and refresh the save button and extended price; the
            // load step writes the backing field directly and passes false instead.
            set
            {
                SetPropertyAndUpdateSaveButton(ref qtyValue, value);
                OnExtendedPriceChanged(true);
            }
        }

        public DropdownItemsCollection WarehouseDropdown { get; }

        public IAsyncRelayCommand ViewWarehouseInventoryCommand { get; }

        public bool ShouldDisplayLinkToPoSection { get; protected set; }

        public bool IsLinkedToPo { get; private set; }

        public string LinkToPoTitle => AppStrings.PurchaseOrder;

        public string LinkToPoHint => AppStrings.LinkItemToPoHint;

        public string LinkToPoButtonTitle => AppStrings.LinkItemToPoButtonTitle;

        public IAsyncRelayCommand LinkToPoCommand { get; }

        public string NewItemLinkedToPoHint => AppStrings.ItemLinkedToPoHintMessage;

        public string LinkedToPoTitle => AppStrings.ItemLinkedToPoTitle;

        public string? LinkedToPoNumber { get; private set; }

        public string ViewPoTitle => AppStrings.ViewLinkedPoButtonTitle;

        public IRelayCommand ViewLinkedPoCommand { get; }

        public bool CanViewLinkedPo { get; private set; }

        public IViewInteraction<PoUnlinkedSnackbarInfo> PoUnlinkedInteraction => poUnlinkedInteraction;

        public OrderItemDetailEditViewModel()
        {
            WarehouseDropdown = new DropdownItemsCollection();
            // A warehouse change must re-check the save button so that changed-warehouse edits
            // count; Dispose removes this handler.
            WarehouseDropdown.CurrentSelectionChanged += UpdateSaveButtonState;

            ViewWarehouseInventoryCommand = new AsyncRelayCommand(ViewWarehouseInventoryAsync);
            LinkToPoCommand = new AsyncRelayCommand(LinkItemToPo);
            // UpdateLinkedToPoFields calls NotifyCanExecuteChanged after changing IsLinkedToPo, so
            // this predicate is re-read.
            ViewLinkedPoCommand = new RelayCommand(ViewLinkedPo, () => ShouldDisplayLinkToPoSection && IsLinkedToPo);

            // Other screens report a chosen warehouse id and link or unlink results through these
            // messages.
            BusManager.Subscribe<SelectedWarehouseChangedMessage>(this, OnSelectedWarehouseChanged);
            BusManager.Subscribe<WorkOrderItemLinkedToPurchaseOrderMessage>(this, OnPurchaseOrderItemLinked);
        }

        /// <summary>
        /// The base load runs first because every later step reads DetailItem or CurrentOrder.
        /// </summary>
        protected override async Task LoadDataAsync(CancellationToken cancellationToken)
        {
            await base.LoadDataAsync(cancellationToken);

            await InitWarehouses(DetailItem.WhId);

            UpdateLinkedToPoSection();
            await TryUpdatePoState();

            // QtyOrd is a double, so it is converted to decimal here; OnSavingItem converts back,
            // e.g. 2.5 becomes 2.5m and then 2.5 again.
            InitialQtyValue = (decimal)DetailItem.QtyOrd;
            IsStock = DetailItem.IsStock();
            OnPropertyChanged(nameof(IsStock));

            SetPropertyAndUpdateSaveButton(ref qtyValue, InitialQtyValue, nameof(QtyValue));
            OnExtendedPriceChanged(false);
        }

        private void UpdateLinkedToPoSection()
        {
            // Quotes never show the section; other orders show it only for stock or non-stock
            // items that have an ItemGuid, which LinkItemToPo dereferences with the null-forgiving
            // operator.
            var canLinkToPo = !CurrentOrder.IsQuote
                              && (DetailItem.IsStock() || DetailItem.IsNonStock())
                              && DetailItem.ItemGuid.HasValue;
            ShouldDisplayLinkToPoSection = canLinkToPo;
            OnPropertyChanged(nameof(ShouldDisplayLinkToPoSection));
        }
        
        /// <summary>
        /// Three cases: no PoHdrGuid on the item means unlinked; a linked item the manager cannot
        /// find falls back to the item's own guid and number; otherwise the manager's purchase
        /// order wins.
        /// </summary>
        private async Task TryUpdatePoState()
        {
            if (!DetailItem.PoHdrGuid.HasValue)
            {
                await UpdateLinkedToPoFields(null, null);
                return;
            }
            
            var linkedPo = await PurchaseOrdersManager.GetPoLinkedToWorkOrderDetail(Param.WorkOrderId, DetailItem.Id);
            if (linkedPo == null)
            {
                await UpdateLinkedToPoFields(DetailItem.PoHdrGuid, DetailItem.PoNo);
                return;
            }
            
            await UpdateLinkedToPoFields(linkedPo.Id, linkedPo.PoNo);
        }

        private async Task UpdateLinkedToPoFields(Guid? poId, string? poNumber)
        {
            CurrentPoHdrId = poId;
            IsLinkedToPo = poId != null;
            LinkedToPoNumber = poNumber.FormatAsPoNumber();

            // A linked purchase order is viewable only if the manager's per-user permission check
            // also passes.
            var canView = IsLinkedToPo && poId != null;
            if (canView)
            {
                canView = await PurchaseOrdersManager.PurchaseOrderCanBeViewedByUser(poId.Value);
            }
            CanViewLinkedPo = canView;
            
            OnPropertyChanged(nameof(IsLinkedToPo));
            OnPropertyChanged(nameof(LinkedToPoNumber));
            OnPropertyChanged(nameof(CanViewLinkedPo));
            ViewLinkedPoCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// The dropdown is rebuilt from all warehouses, but it gets a starting selection only when
        /// an id was passed and a warehouse matches DetailItem.WhId; otherwise the baseline is
        /// null.
        /// </summary>
        protected async Task InitWarehouses(string selectedWhId = null)
        {
            Warehouses = (await ItemsManager.GetWarehousesAsync()).ToArray();

            var detailWarehouse = selectedWhId != null
                ? Warehouses.FirstOrDefault(s => s.WhId == DetailItem.WhId)
                : null;

            InitialWarehouseValue = detailWarehouse == null ? null : WarehouseToDropdownValue(detailWarehouse);

            WarehouseDropdown.TryInitWithSelectedValue(Warehouses.Select(WarehouseToDropdownValue).ToArray(), InitialWarehouseValue);
            OnPropertyChanged(nameof(WarehouseDropdown));
        }
        
        /// <summary>
        /// This text, e.g. "01 - Main", is also the key GetSelectedWarehouseId uses to map a
        /// selection back to its warehouse, so both must use this one formatter.
        /// </summary>
        private static string WarehouseToDropdownValue(WareHouse selectedWarehouse) => $"{selectedWarehouse.WhId} - {selectedWarehouse.Name}";

        protected override decimal CalculateExtendedPrice()
        {
            // Returns zero when either value is missing; with quantity 3 and price 12.50 the
            // result is 37.50.
            if (!QtyValue.HasResult || !PriceValue.HasResult)
            {
                return Decimal.Zero;
            }

            return QtyValue.Result * PriceValue.Result;
        }

        protected override void OnSavingItem(Detail itemToSave)
        {
            base.OnSavingItem(itemToSave);

            // Result is only read once CanSaveChanges has confirmed QtyValue.HasResult.
            itemToSave.QtyOrd = (double)QtyValue.Result;
            itemToSave.WhId = GetSelectedWarehouseId();
        }

        protected override Guid CurrentOrderId() => Param.WorkOrderId;

        protected override bool CanSaveChanges() => base.CanSaveChanges() && QtyValue.HasResult && !IsLoading;

        protected override bool CanDeleteItem() => base.CanDeleteItem() && !IsLoading;

        /// <summary>
        /// Decimal equality ignores scale, so typing 5.0 over an initial 5 is not a change, while
        /// clearing the field is.
        /// </summary>
        protected override bool CheckIfHasUnsavedChanges() => base.CheckIfHasUnsavedChanges()
                                                              || !QtyValue.HasResult
                                                              || QtyValue.Result != InitialQtyValue
                                                              || WarehouseDropdown.IsChangedFromInitialSelection(InitialWarehouseValue);

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            if (isDisposing)
            {
                WarehouseDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;
            }
        }

        protected override bool ShouldTrackUnsavedChanges() => true;

        /// <summary>
        /// Virtual so subclasses can shape the parameter the inventory screen receives.
        /// </summary>
        protected virtual OrderWarehousesInventoryParameter CreateOrderWarehousesInventoryParameter()
        {
            var selectedWarehouseId = GetSelectedWarehouseId();
            return new OrderWarehousesInventoryParameter(selectedWarehouseId, DetailItem.ItemNo);
        }

        private async Task ViewWarehouseInventoryAsync()
        {
            // A cached model is reused only while its Created time is at most 20 minutes older
            // than DateTime.UtcNow.
            var useCachedInventory = false;
            if (ItemsManager.TryGetWarehouseInventoryCachedModel(DetailItem.ItemNo, out var cachedModel))
            {
                useCachedInventory = (DateTime.UtcNow - cachedModel.Created).TotalMinutes <= 20;
            }

            if (useCachedInventory)
            {
                NavigateToItemDetailsEditViewWarehouseInventory();
                return;
            }

            // Without a connection the fetch is never attempted; the error goes to the banner
            // container set by the view.
            if (!ConnectivityStatus.IsConnected())
            {
                InAppNotificationService.SetInAppNotificationError(AppStrings.WarehouseInventoryNoInternetConnectionMessage, ErrorBannerContainerIdentifier);
                return;
            }

            await RunWithConnectivity.RunWithGifLoadingAnimation(async () =>
            {
                SwitchLoadingState(true);
                try
                {
                    // Task.WhenAll with the delay keeps the loading state for at least 3 seconds
                    // even when the fetch is faster; the fetched list itself is not used here, and
                    // navigation passes only the warehouse id and item number.
                    var delayTask = Task.Delay(3_000);
                    var loadInventoryListTask = ItemsManager.GetWarehouseInventoryListAsync(DetailItem.ItemNo);
                    await Task.WhenAll(delayTask, loadInventoryListTask);

                    NavigateToItemDetailsEditViewWarehouseInventory();
                }
                catch (Exception ex)
                {
                    SwitchLoadingState(false);
                    Logger.Error(ex);
                    InAppNotificationService.SetInAppNotificationError(AppStrings.GenericErrorMessageWithTryAgain, ErrorBannerContainerIdentifier);
                }
                finally
                {
                    // This finally block clears the loading flag on success and on failure.
                    SwitchLoadingState(false);
                }
            });
        }

        protected string GetSelectedWarehouseId()
        {
            var selectedWarehouse = WarehouseDropdown.TryGetOriginalObject(Warehouses, WarehouseToDropdownValue);
            // Returns an empty string when nothing is selected or nothing matches, and
            // OnSavingItem saves that value as WhId.
            return selectedWarehouse?.WhId ?? string.Empty;
        }

        private void NavigateToItemDetailsEditViewWarehouseInventory()
        {
            var param = CreateOrderWarehousesInventoryParameter();
            NavigateTo(param, NavigationRoutes.ItemDetailsEditViewWarehouseInventory);
        }

        /// <summary>
        /// The message content is a warehouse id, and unknown ids are ignored; the initial baseline
        /// is left as it was, so a different pick shows as an unsaved change.
        /// </summary>
        private void OnSelectedWarehouseChanged(SelectedWarehouseChangedMessage message)
        {
            var selectedWarehouse = Warehouses.FirstOrDefault(s => s.WhId == message.Content);
            if (selectedWarehouse == null)
            {
                return;
            }

            var warehouseValue = WarehouseToDropdownValue(selectedWarehouse);
            WarehouseDropdown.TryInitWithSelectedValue(Warehouses.Select(WarehouseToDropdownValue).ToArray(), warehouseValue);
            OnPropertyChanged(nameof(WarehouseDropdown));
            UpdateSaveButtonState();
        }

        /// <summary>
        /// Both commands' CanExecute checks include IsLoading, so they must be re-queried whenever
        /// it flips.
        /// </summary>
        private void SwitchLoadingState(bool isLoading)
        {
            IsLoading = isLoading;
            SaveCommand.NotifyCanExecuteChanged();
            DeleteItemCommand.NotifyCanExecuteChanged();
        }
        
        private void ViewLinkedPo()
        {
            if (CurrentPoHdrId == null)
            {
                return;
            }
            
            OpenPoEditScreen(CurrentPoHdrId.Value);
        }
        
        private void OpenPoEditScreen(Guid itemPoId)
        {
            // PoItem stays null because this route opens an existing purchase order rather than
            // adding an item.
            var param = new EditPoParameter
            {
                PoId = itemPoId,
                PoItem = null,
                WorkOrderId = CurrentOrderId(),
                NavSource = EditPoParameter.EditSource.ViewLinkedPo
            };
            NavigateTo(param, NavigationRoutes.EditPurchaseOrder);
        }

        private async Task LinkItemToPo()
        {
            // Only the count of purchase orders for the selected date is used, to shape the action
            // sheet; dismissing the sheet leaves without navigating.
            var allPurchaseOrders = await PurchaseOrdersManager.GetPurchaseOrders(MobilePreferencesManager.SelectedDateLocal);

            var linkActionResult = await ActionSheetService.ShowLinkItemToPoActionSheetAsync(allPurchaseOrders.Length);
            if (!linkActionResult.TryGetValue(out var linkActionType)) 
            {
                return;
            }
            
            var itemRequest = DetailItem;
            var anyJobSelected = JobDropdown.HasSelection();

            // The blueprint starts from the stored item. The job is carried over only when a job
            // is selected in the dropdown.
            var itemBuilder = new PoDetailBlueprint 
            {
                ItemNo = itemRequest.ItemNo,
                ItemTemplateId = itemRequest.ItemGuid!.Value,
                Desc = itemRequest.Desc,
                Type = itemRequest.Type,
                Qty = (decimal)itemRequest.QtyOrd,
                Price = itemRequest.Price,
                Extended = itemRequest.Extended,
                OrderId = CurrentOrder.Id,
                OrderNo = CurrentOrder.OrderNo,
                OrderDetId = DetailItem.Id,
                JobId = anyJobSelected ? CurrentOrder.JobId : null,
                ScheduleDate = await WorkOrderManager.GetClosestScheduledDate(CurrentOrder)
            };

            // The current edits to description, quantity, price and last extended price are laid
            // over the stored values, and a missing quantity or price becomes zero.
            var itemBuilderWithNewData = PoDetailBlueprint.UpdateBluePrintWithNewDetails(itemBuilder,
                DescriptionValue, QtyValue.TryGetValue(out var quantity) ? quantity : decimal.Zero, PriceValue.TryGetValue(out var price) ? price : decimal.Zero, LastCalculatedExtendedPrice);

            var param = new LinkItemToPoParameter
            {
                WorkOrderId = CurrentOrderId(),
                PoItem = itemBuilderWithNewData,
            };
            
            // Both choices pass the same parameter and differ only in route.
            switch (linkActionType)
            {
                case LinkItemToPurchaseOrderActionType.LinkToExistingPo:
                    NavigateTo(param, NavigationRoutes.SelectPurchaseOrderToLinkItem);
                    break;

                case LinkItemToPurchaseOrderActionType.CreateNew:
                    NavigateTo(param,
                        NavigationRoutes.PrepareItemForNewPurchaseOrder);
                    break;
            }
        }
        
        private async void OnPurchaseOrderItemLinked(WorkOrderItemLinkedToPurchaseOrderMessage obj)
        {
            // The bus delivers messages for every item, so only those for this detail line are
            // handled.
            if (obj.UpdatedEntityId != DetailItem.Id)
            {
                return;
            }

            // A message with no purchase order while one was linked means an unlink; anything else
            // counts as an update and only shows a toast.
            if (CurrentPoHdrId.HasValue && obj.LinkedPo == null)
            {
                // The id is copied before UpdateLinkedToPoFields clears CurrentPoHdrId, so the
                // snackbar action still opens the old purchase order.
                var currentPoHdrId = CurrentPoHdrId.Value;
                poUnlinkedInteraction.Raise(new PoUnlinkedSnackbarInfo 
                {
                    MessageText = AppStrings.PurchaseOrderUnlinked,
                    ViewText = AppStrings.View,
                    ViewAction = () => OpenPoEditScreen(currentPoHdrId)
                }); 
            }
            else
            {
                Toast.ShowToast(AppStrings.PurchaseOrderUpdated);
            }
            
            await UpdateLinkedToPoFields(obj.LinkedPo?.Id, obj.LinkedPo?.PoNo);
        }
    }
}
