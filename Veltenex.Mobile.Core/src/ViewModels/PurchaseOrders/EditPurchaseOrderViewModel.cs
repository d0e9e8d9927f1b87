/*
 * Edits an existing purchase order identified by Param.PoId. Loading fetches the order and leaves
 * the page if it is missing. It then fills the dropdowns with the order's stored vendor,
 * department, warehouse and status preselected, builds the item list, and records the attached
 * photo path. HasPendingChanges compares the form against that loaded order; it drives both
 * CanSave and the leave-confirmation dialog in GoBack. After EditPurchaseOrderAsync completes,
 * NavigateBack chooses where to go and which toast to show from Param.NavSource and from whether
 * the user can still view the order.
 */
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities.PurchaseOrders;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders;

public class EditPurchaseOrderViewModel : BasePurchaseOrderViewModel, IPageParameter<EditPoParameter>
{
    /// <summary>
    /// Set in LoadDataAsync and then used as the baseline for every pending-change comparison.
    /// </summary>
    private PurchaseOrder CurrentPurchaseOrder;

    /// <summary>
    /// The photo path at load time; a difference from CurrentPhotoPath counts as a pending change.
    /// </summary>
    private string InitialPhotoPath;

    public EditPoParameter Param { get; set; }

    public override string Title { get; protected set; } = string.Empty;

    public override bool IsVendorDropdownEnabled => false;

    public override string SaveButtonTitle => AppStrings.UpdatePO;

    /// <summary>
    /// Requiring HasPendingChanges keeps an unmodified order from being saved again.
    /// </summary>
    protected override bool CanSave() => PoStatusDropdown.HasSelection()
        && DepartmentsDropdown.HasSelection()
        && HasPendingChanges();

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        CurrentPurchaseOrder = await PurchaseOrdersManager.GetPurchaseOrderAsync(Param.PoId);

        if (CurrentPurchaseOrder == null)
        {
            // base.GoBack is called directly so the overridden GoBack, with its pending-change
            // dialog, is skipped.
            base.GoBack();
            return;
        }

        Title = CurrentPurchaseOrder.PoNo.FormatAsPoNumber();

        // Title is an auto-property, so bindings are notified by hand after it changes.
        OnPropertyChanged(nameof(Title));

        var vendors = await LookUpManager.GetVendorsAsync();

        // The list holds only the order's own vendor and index 0 is preselected; together with
        // IsVendorDropdownEnabled returning false, the vendor cannot change.
        VendorsDropdownController.UpdateData(vendors.Where(v => v.VendorId == CurrentPurchaseOrder.VendorId).ToArray(), 0);

        var departments = await LookUpManager.GetDepartmentsAsync();

        DepartmentsDropdownController.UpdateData([.. departments.OrderBy(d => d.Desc)],
            d => d.Code == CurrentPurchaseOrder.DeptId);

        var warehouse = (await ItemsManager.GetWarehousesAsync()).OrderBy(w => w.Name).ToArray();

        WarehouseDropdownController.UpdateData(warehouse,
            w => w.WhId == CurrentPurchaseOrder.ShiptoWh);

        var statuses = await PurchaseOrdersManager.GetPoAvailableStatuses();

        StatusDropdownController.UpdateData(statuses,
            s => s.Status == CurrentPurchaseOrder.Status);

        switch (Param.PoItem)
        {
            // A linked item from the parameter is added first and marked as new, so it sits above
            // the stored details added below. It also makes the item count differ from Details, so
            // a pending change exists right away.
            case { } initialPoItem:
                UpdateItemsWithTotalRecalculation(() => ItemsCollection.Add(CreateFeedItemViewModel(initialPoItem, true)));
                break;
        }

        Request = CurrentPurchaseOrder.Request;

        UpdateItemsWithTotalRecalculation(() =>
        {
            var detailItems = CurrentPurchaseOrder.Details?.Select(d =>
            {
                // The assignment converts the stored detail into a PoDetailBlueprint.
                PoDetailBlueprint blueprint = d;

                return CreateFeedItemViewModel(blueprint, false);
            });

            // When the order has no Details collection, no stored items are added.
            if (detailItems != null)
                ItemsCollection.AddRange(detailItems);
        });

        SavePoCommand.NotifyCanExecuteChanged();

        var photo = (await PurchaseOrdersManager.GetAttachedPhoto(Param.PoId));

        // Without a photo both paths stay null, which HasPendingChanges treats as unchanged.
        InitialPhotoPath = photo?.LocalFilePath;
        CurrentPhotoPath = InitialPhotoPath;
    }

    protected override async Task SavePurchaseOrder()
    {
        var selectedDepartment = DepartmentsDropdownController.CurrentSelection.Result;
        var selectedWarehouse = WarehouseDropdownController.CurrentSelection.TryGetValue(out var wh) ? wh : null;

        var newItems = ItemsCollection.Select(vm => vm.GetItemSnapshot()).ToArray();

        await RunWithLoading(() => 
            PurchaseOrdersManager.EditPurchaseOrderAsync(Param.PoId, selectedDepartment, selectedWarehouse, PoStatusDropdown.SelectedOption, 
            CurrentPhotoPath, Request, newItems)
        );

        await NavigateBack(Param.PoId);
    }

    protected override void OnItemAdded(PoDetailBlueprint poDetailBlueprint)
    {
        UpdateItemsWithTotalRecalculation(() => ItemsCollection.Insert(0, CreateFeedItemViewModel(poDetailBlueprint, true)));
    }

    protected override void AddItemAsync() => OpenItemSearchPageWithItemsFromOrder(Param.WorkOrderId);

    /// <summary>
    /// With pending changes the user must confirm; Leave runs base.GoBack and the cancel action
    /// does nothing.
    /// </summary>
    protected override void GoBack()
    {
        if (HasPendingChanges())
            Dialog.WithDestructiveAction(AppStrings.UnsavedChanges,
                AppStrings.LeaveMessage,
                () =>
                {
                    base.GoBack();
                    return Task.CompletedTask;
                }, () => Task.CompletedTask, AppStrings.Leave, AppStrings.CancelButtonTitle);
        else
            base.GoBack();
    }

    private async Task NavigateBack(Guid poId)
    {
        // Asked after the save, because the edit can affect whether the user may still view the
        // order.
        bool poWillBeVisible = await PurchaseOrdersManager.PurchaseOrderCanBeViewedByUser(poId);

        string confirmationMessage = poWillBeVisible ?
            AppStrings.PurchaseOrderUpdated : 
            AppStrings.PurchaseOrderUpdatedNotAvailable;

        // True only when the item passed in through the parameter is still in the list, matched by
        // ItemId.
        bool showLinkedItem = Param.PoItem != null && ItemsCollection.Any(el => el.ItemId == Param.PoItem.Id);

        switch (Param.NavSource)
        {
            // When the order stays visible, a toast is shown only if the linked item was kept;
            // when it is no longer visible, the not-available message is always shown.
            case EditPoParameter.EditSource.ViewLinkedPo:
                base.GoBack();

                if (poWillBeVisible)
                {
                    if (showLinkedItem) 
                        Toast.ShowToast(AppStrings.PurchaseOrderUpdated, CoreToastLength.Short, CoreToastTheme.Success);
                }
                else
                {
                    Toast.ShowToast(AppStrings.PurchaseOrderUpdatedNotAvailable, CoreToastLength.Short, CoreToastTheme.Success);
                }

                break;
            case EditPoParameter.EditSource.LinkItemToExistingPo:
                // This path opens the item details route instead of popping the page, and shows a
                // toast only when the linked item was kept.
                NavigateTo(Veltenex.Mobile.Core.ViewModels.Navigation.NavigationRoutes.ItemDetailsAfterPoChanges);

                if (showLinkedItem)
                    Toast.ShowToast(confirmationMessage, CoreToastLength.Short, CoreToastTheme.Success);

                break;
            case EditPoParameter.EditSource.ViewPoFromList:
                base.GoBack();

                Toast.ShowToast(confirmationMessage, CoreToastLength.Short, CoreToastTheme.Success);

                break;
        }
    }

    private bool HasPendingChanges()
    {
        // A department change counts only while a department is selected, so clearing the
        // department alone does not create a pending change.
        var isSameAsOriginal = CurrentPurchaseOrder.Request == Request
                               && (!DepartmentsDropdownController.HasChanges || !DepartmentsDropdownController.CurrentSelection.HasResult)
                               && !StatusDropdownController.HasChanges
                               && !WarehouseDropdownController.HasChanges
                               && InitialPhotoPath == CurrentPhotoPath
                               && !HasItemChanges();

        return !isSameAsOriginal;
    }

    /// <summary>
    /// Cheap checks come first: the item count, then the total extended value. For example,
    /// changing a quantity from 2 to 3 at price 10 moves the total from 20 to 30 and returns early.
    /// After that, each item must match a stored detail by Id, with the same quantity (empty counts
    /// as 0) and an ordinally equal description.
    /// </summary>
    private bool HasItemChanges()
    {
        if (CurrentPurchaseOrder.Details.Count != ItemsCollection.Count)
            return true;

        var totalExtended = ItemsCollection.Sum(i => i.Extended);
        var originalTotalExtended = CurrentPurchaseOrder.Details?.Sum(i => i.Extended);

        if (totalExtended != originalTotalExtended)
            return true;

        foreach (var itemViewModel in ItemsCollection)
        {
            var originalPoDetail = CurrentPurchaseOrder.Details?.FirstOrDefault(d => d.Id == itemViewModel.ItemId);

            if (originalPoDetail == null)
                return true;

            if((itemViewModel.Quantity.TryGetValue(out var quantity) ? quantity : 0) != originalPoDetail.QtyOrd)
                return true;

            if (!originalPoDetail.Desc.Equals(itemViewModel.Desсription, StringComparison.Ordinal))
                return true;
        }
        
        return false;
    }
}
