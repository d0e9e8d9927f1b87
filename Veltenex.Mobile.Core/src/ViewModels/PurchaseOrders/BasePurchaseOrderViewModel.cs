/*
 * Base view model for a purchase order screen. It holds four dropdowns (vendor, department,
 * warehouse and status), an optional photo path, a summary text, and a feed of line items with a
 * running total. Derived classes supply the title, the save logic and the CanSave rule. The base
 * class refreshes the save command whenever a dropdown selection, the photo, the summary, the
 * items or an item quantity changes. Added and updated items and photo changes arrive as bus
 * messages, and disposing detaches the dropdown handlers and disposes the controllers.
 */
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.PurchaseOrders;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Helpers;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Messages;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using Veltenex.Mobile.Core.Resources;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders
{
    public abstract class BasePurchaseOrderViewModel : SMBaseFeedViewModel<PoDetailFeedItemViewModel>
    {
        /// <summary>
        /// Each controller binds typed entities to the matching DropdownItemsCollection, using the
        /// converter set in the constructor for the display text.
        /// </summary>
        protected readonly DropdownDataController<Vendor> VendorsDropdownController;
        protected readonly DropdownDataController<Department> DepartmentsDropdownController;
        protected readonly DropdownDataController<WareHouse> WarehouseDropdownController;
        protected readonly DropdownDataController<PurchaseOrderSts> StatusDropdownController;

        /// <summary>
        /// Backing field for Request.
        /// </summary>
        private string RequestVal;

        private bool hasPhoto;
        /// <summary>
        /// Backing field for CurrentPhotoPath; null means no photo.
        /// </summary>
        private string currentPhotoPath;

        public abstract string Title { get; protected set; }

        public abstract bool IsVendorDropdownEnabled { get; }

        public abstract string SaveButtonTitle { get; }

        [TinyIoC.Inject]
        public required IPurchaseOrdersManager PurchaseOrdersManager { get; set; }

        [TinyIoC.Inject]
        public required ILookUpManager LookUpManager { get; set; }

        [TinyIoC.Inject]
        public required IItemsManager ItemsManager { get; set; }

        [TinyIoC.Inject]
        public required ITextModalSheet TextModalSheet { get; set; }

        [TinyIoC.Inject]
        public required IDialog Dialog { get; set; }

        [TinyIoC.Inject]
        public required IActionSheetService ModalActionSheetService { get; set; }

        [TinyIoC.Inject]
        public required PoPhotoHelper PhotoHelper { get; set; }

        [TinyIoC.Inject]
        public required RunWithConnectivityVeltenex RunWithConnectivity { get; set; }

        [TinyIoC.Inject]
        public required IToast Toast { get; set; }

        protected BasePurchaseOrderViewModel()
        {
            VendorsDropdown = new DropdownItemsCollection();
            DepartmentsDropdown = new DropdownItemsCollection();
            WarehouseDropdown = new DropdownItemsCollection();
            PoStatusDropdown = new DropdownItemsCollection();

            VendorsDropdownController = new DropdownDataController<Vendor>(VendorsDropdown,
                c => c.ObjectToDropdownValueConverter = v => v.Name);

            DepartmentsDropdownController = new DropdownDataController<Department>(DepartmentsDropdown,
                c => c.ObjectToDropdownValueConverter = d => d.Desc);

            WarehouseDropdownController = new DropdownDataController<WareHouse>(WarehouseDropdown,
                c =>
                {
                    c.ObjectToDropdownValueConverter = w => w.Name;
                    // Of the four controllers, only the warehouse one is configured with
                    // FirstValueIsNone.
                    c.FirstValueIsNone = true;
                });

            StatusDropdownController = new DropdownDataController<PurchaseOrderSts>(PoStatusDropdown,
                c => c.ObjectToDropdownValueConverter = s => s.Status);

            // Every selection change re-queries CanSave through NotifyCanExecuteChanged, so the
            // save button follows the dropdown state.
            VendorsDropdown.CurrentSelectionChanged += UpdateSaveButtonState;
            DepartmentsDropdown.CurrentSelectionChanged += UpdateSaveButtonState;
            WarehouseDropdown.CurrentSelectionChanged += UpdateSaveButtonState;
            PoStatusDropdown.CurrentSelectionChanged += UpdateSaveButtonState;

            AddOrPreviewPhotoCommand = new AsyncRelayCommand(AddOrPreviewPhotoAsync);
            AddSummaryCommand = new AsyncRelayCommand(AddSummaryAsync);
            AddItemCommand = new RelayCommand(AddItemAsync);
            RemoveItemCommand = new AsyncRelayCommand<PoDetailFeedItemViewModel?>(RemoveItemAsync);
            // Save is gated by the derived CanSave; UpdateSaveButtonState is what makes the button
            // re-evaluate it.
            SavePoCommand = new AsyncRelayCommand(SavePurchaseOrder, CanSave);

            // These handlers add, replace or remove feed items and set the photo path when the
            // matching messages are published.
            BusManager.Subscribe<ItemAddedToPurchaseOrderMessage>(this, OnItemAdded);
            BusManager.Subscribe<PurchaseOrderPhotoUpdated>(this, OnPhotoChanged);
            BusManager.Subscribe<PurchaseOrderItemUpdatedMessage>(this, OnItemUpdated);
        }

        public string VendorDropdownTitle => AppStrings.PoVendorDropdownHint;
        public string DepartmentDropdownTitle => AppStrings.PoDepartmentDropdownHint;
        public string RequiredHint => AppStrings.PoRequiredField;
        public string WarehouseDropdownTitle => AppStrings.Warehouse;
        public string PoStatusDropdownTitle => AppStrings.PoStatus;

        /// <summary>
        /// The two labels switch from the add text to the view text once a photo or summary exists.
        /// </summary>
        public string AddPhotoText => !HasPhoto ? AppStrings.PoAddPhoto : AppStrings.PoViewPhoto;
        public string AddSummaryText => !HasSummary ? AppStrings.PoAddSummary : AppStrings.PoViewSummary;
        /// <summary>
        /// This is not raised automatically; UpdateItemsWithTotalRecalculation raises it after
        /// collection changes.
        /// </summary>
        public string ItemsTitle => string.Format(AppStrings.PoItemsToOrderPattern, ItemsCollection.Count);
        public string NoItemsTitle => AppStrings.PoNoItems;
        public string TotalAmountTitle => AppStrings.PoTotal;

        public DropdownItemsCollection VendorsDropdown { get; }
        public DropdownItemsCollection DepartmentsDropdown { get; }
        public DropdownItemsCollection WarehouseDropdown { get; }
        public DropdownItemsCollection PoStatusDropdown { get; }

        public IAsyncRelayCommand AddOrPreviewPhotoCommand { get; }

        public IAsyncRelayCommand AddSummaryCommand { get; }

        public IAsyncRelayCommand SavePoCommand { get; }

        public IRelayCommand AddItemCommand { get; }

        public IAsyncRelayCommand RemoveItemCommand { get; }

        /// <summary>
        /// Sums Extended over all items and formats it with two decimals in the current culture,
        /// e.g. 12.5 and 3 give "$15.50", and 1234.5 gives "$1,234.50" under en-US.
        /// </summary>
        public string TotalAmount => $"${ItemsCollection.Sum(i => i.Extended):N2}";
        public bool HasPhoto { get; private set; }
        /// <summary>
        /// The setter keeps HasPhoto in step with the path, raises both photo-related notifications
        /// and refreshes the save button, so the path should be changed only through this property.
        /// </summary>
        protected string? CurrentPhotoPath
        {
            get => currentPhotoPath;
            set
            {
                currentPhotoPath = value;
                HasPhoto = currentPhotoPath != null;
                OnPropertyChanged(nameof(HasPhoto));
                OnPropertyChanged(nameof(AddPhotoText));
                UpdateSaveButtonState();
            }
        }

        public bool HasSummary { get; private set; }
        /// <summary>
        /// A null or empty value counts as no summary; any assignment also refreshes the save
        /// button.
        /// </summary>
        protected string Request
        {
            get => RequestVal;
            set
            {
                RequestVal = value;
                HasSummary = !string.IsNullOrEmpty(RequestVal);
                OnPropertyChanged(nameof(HasSummary));
                OnPropertyChanged(nameof(AddSummaryText));
                UpdateSaveButtonState();
            }
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Data is loaded only after the base initialization completes, with no cancellation.
            await LoadDataAsync(CancellationToken.None);
        }

        /// <summary>
        /// Returns the index of the status whose text is "open" in any case. If there is none, it
        /// falls back to 0, and an empty array gives -1. For example, ["Pending","OPEN"] gives 1
        /// and ["Pending"] gives 0.
        /// </summary>
        protected static int TryGetOpenStatusIndex(PurchaseOrderSts[] poStatuses)
        {
            var openDefaultStatusIndex = Array.FindIndex(poStatuses, s => s.Status.Equals("open", StringComparison.InvariantCultureIgnoreCase));

            if (openDefaultStatusIndex == -1 && poStatuses.Length > 0)
                return 0;

            return openDefaultStatusIndex;
        }

        private async Task AddOrPreviewPhotoAsync()
        {
            // With an existing photo the command only opens the preview; otherwise it asks the
            // helper for a new photo.
            if (CurrentPhotoPath != null)
            {
                NavigateTo(new PreviewPoPhotoParameter(CurrentPhotoPath), NavigationRoutes.PreviewPurchaseOrderPhoto);
                return;
            }

            var result = await PhotoHelper.GetNewPhotoAsync();
            // The path is stored only when the helper returns a non-null value, so a cancelled
            // capture leaves the state unchanged.
            if (result.TryGetValue(out var imagePath) && imagePath is not null)
                CurrentPhotoPath = imagePath;
        }

        private async Task AddSummaryAsync()
        {
            // The current summary is passed as the initial text, along with the strings used for
            // the delete confirmation.
            var result = await TextModalSheet.ShowEditableTextSheetAsync(Request, string.Empty, AppStrings.DeleteNote, AppStrings.DeleteNoteFromPoConfirmation, AppStrings.Delete);

            // Request changes only when the sheet returns a result; an empty result clears
            // HasSummary.
            if (result.HasResult)
                Request = result.Result;
        }

        private async Task RemoveItemAsync(PoDetailFeedItemViewModel? item)
        {
            // A null item from the command parameter is ignored.
            if (item == null)
                return;

            var result = await ModalActionSheetService.ShowOrderItemsDeleteActionSheetAsync(item.ItemNumber);
            // Only an explicit Delete choice removes the item; the save button is refreshed in
            // every case.
            if (result.TryGetValue(out var response) && response is OrderItemsActionType.Delete)
            {
                UpdateItemsWithTotalRecalculation(() =>
                {
                    ItemsCollection.Remove(item);
                });
            }

            UpdateSaveButtonState();
        }

        private void UpdateSaveButtonState()
        {
            SavePoCommand.NotifyCanExecuteChanged();
        }

        protected override void Dispose(bool isDisposing)
        {
            // The base class is disposed first; the cleanup below runs only for explicit disposal.
            base.Dispose(isDisposing);

            if (!isDisposing)
                return;

            VendorsDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;
            DepartmentsDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;
            WarehouseDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;
            PoStatusDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;

            VendorsDropdownController.Dispose();
            DepartmentsDropdownController.Dispose();
            WarehouseDropdownController.Dispose();
            StatusDropdownController.Dispose();
        }

        protected abstract bool CanSave();

        protected abstract Task SavePurchaseOrder();

        private void OnItemAdded(ItemAddedToPurchaseOrderMessage obj)
        {
            var item = obj.Item;
            // When cost data comes with the message, the record copy made by `with` takes the
            // vendor-aware cost as its price before the derived class handles it.
            if (obj.CostData is not null)
            {
                var itemCost = GetItemCost(obj.CostData);
                item = item with { Price = itemCost };
            }
            OnItemAdded(item);
            UpdateSaveButtonState();
        }

        protected abstract void OnItemAdded(PoDetailBlueprint poDetailBlueprint);

        protected abstract void AddItemAsync();

        /// <summary>
        /// With no vendor selected, this returns the item's default Cost. Otherwise it uses the
        /// first VendPrcs entry whose VendorGuid matches the vendor Id, falling back to Cost. For
        /// example, vendor A with entries B at 5 and A at 4 and Cost 6 gives 4; null VendPrcs gives
        /// 6.
        /// </summary>
        private decimal GetItemCost(SearchItemDTO searchItemDto)
        {
            if(!VendorsDropdownController.CurrentSelection.TryGetValue(out var vendor))
                return searchItemDto.Cost;

            var vendorCost = searchItemDto.VendPrcs?.FirstOrDefault(p => p.VendorGuid == vendor.Id);
            return vendorCost == null ? searchItemDto.Cost : vendorCost.Cost;
        }

        private async Task ShowMore(string details)
        {
            await TextModalSheet.ShowTextModalSheetAsync(details);
        }

        /// <summary>
        /// Callers wrap any item collection change in this method so the items title and total are
        /// re-raised after the change.
        /// </summary>
        protected void UpdateItemsWithTotalRecalculation(Action action)
        {
            action();
            OnPropertyChanged(nameof(ItemsTitle));
            OnPropertyChanged(nameof(TotalAmount));
        }

        protected PoDetailFeedItemViewModel CreateFeedItemViewModel(
            PoDetailBlueprint entity, bool displayNewLabel
        )
        {
            // Each feed item receives ShowMore for its details and OnItemQuantityChanged, so
            // quantity edits update the total and the save button.
            return new PoDetailFeedItemViewModel(entity, ShowMore, OnItemQuantityChanged, displayNewLabel);
        }

        private void OnItemQuantityChanged()
        {
            OnPropertyChanged(nameof(TotalAmount));
            SavePoCommand.NotifyCanExecuteChanged();
        }

        protected void OpenItemSearchPageWithItemsFromOrder(Guid? workOrderId)
        {
            // Collects the distinct non-null order ids of the current items.
            var itemOrderId = ItemsCollection
                .Select(i => i.GetItemSnapshot().OrderId)
                .Where(id => id.HasValue)
                .Distinct()
                .ToArray();

            // Exactly one order id is used as the search filter. None falls back to workOrderId,
            // and several mixed orders give null. For example, items from X, X and none give X.
            Guid? orderId = itemOrderId.Length switch
            {
                1 => itemOrderId[0],
                0 => workOrderId,
                _ => null
            };

            // Every non-null order detail id is passed without de-duplication; after the HasValue
            // filter, Cast succeeds because a boxed Guid? with a value unboxes as Guid.
            var orderDetIds = ItemsCollection
                .Select(i => i.GetItemSnapshot().OrderDetId)
                .Where(id => id.HasValue)
                .Cast<Guid>().ToArray();

            var parameter = new SearchItemForPoParameter(orderId, orderDetIds);
            NavigateTo(parameter, NavigationRoutes.SearchItemsForPurchaseOrder);
        }

        private void OnPhotoChanged(PurchaseOrderPhotoUpdated obj)
        {
            // Going through CurrentPhotoPath keeps HasPhoto, the label and the save button
            // consistent; a null path clears the photo.
            CurrentPhotoPath = obj.NewLocalFilePath;
        }

        protected Task RunWithLoading(Func<Task> func)
        {
            // The work runs on the thread pool inside the connectivity wrapper's loading
            // animation.
            return RunWithConnectivity.RunWithGifLoadingAnimation(() => Task.Run(func));
        }

        protected override async Task OnItemSelectedAsync(PoDetailFeedItemViewModel item)
        {
            await base.OnItemSelectedAsync(item);

            // The edit page receives a snapshot of the item's data rather than the feed item
            // itself.
            var parameter = new EditPoItemNavParameter
            {
                PoItem = item.GetItemSnapshot()
            };

            NavigateTo(parameter, NavigationRoutes.EditPurchaseOrderItem);
        }

        private void OnItemUpdated(PurchaseOrderItemUpdatedMessage obj)
        {
            // Items are matched by ItemId, and a message for an item not in the feed is ignored.
            var itemToUpdate = ItemsCollection.FirstOrDefault(el => el.ItemId == obj.ItemId);
            if (itemToUpdate is null)
                return;

            // A null UpdatedItem means the item was removed.
            if (obj.UpdatedItem == null)
            {
                UpdateItemsWithTotalRecalculation(() =>
                {
                    ItemsCollection.Remove(itemToUpdate);
                });
            }
            else
            {
                UpdateItemsWithTotalRecalculation(() =>
                {
                    // The replacement goes into the same position and keeps the old item's
                    // DisplayNewLabel, so order and the new marker survive the edit.
                    var index = ItemsCollection.IndexOf(itemToUpdate);
                    ItemsCollection[index] = CreateFeedItemViewModel(obj.UpdatedItem, itemToUpdate.DisplayNewLabel);
                });
            }

            UpdateSaveButtonState();
        }
    }
}
