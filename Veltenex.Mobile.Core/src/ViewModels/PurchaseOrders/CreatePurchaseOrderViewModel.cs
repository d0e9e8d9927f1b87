/*
 * Builds the form for a new purchase order. Loading fills the vendor, department, warehouse and
 * status dropdown controllers from the lookup managers, preselects the logged-in employee's
 * department, and may seed one item from the navigation parameter. Saving reads the selections,
 * the photo path, the request text and a snapshot of every item, and passes them to the purchase
 * order manager. It then either returns to the previous page with a toast or opens the item
 * details route, depending on the parameter.
 */
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders;

public class CreatePurchaseOrderViewModel : BasePurchaseOrderViewModel, IPageParameter<CreateNewPoParameter>
{
    public CreateNewPoParameter Param { get; set; }

    public override string Title { get; protected set; } = AppStrings.NewPO;

    public override bool IsVendorDropdownEnabled => true;

    public override string SaveButtonTitle => AppStrings.RequestPo;
    
    /// <summary>
    /// Warehouse is not required here, which is why SavePurchaseOrder reads vendor and department
    /// through Result but falls back to null for an empty warehouse selection.
    /// </summary>
    protected override bool CanSave()
        => VendorsDropdownController.CurrentSelection.HasResult 
        && StatusDropdownController.CurrentSelection.HasResult 
                && DepartmentsDropdownController.CurrentSelection.HasResult;

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        Employee currentEmployee = await LookUpManager.GetLoggedEmployeesAsync();

        var vendors = await LookUpManager.GetVendorsAsync();

        VendorsDropdownController.UpdateData([.. vendors.OrderBy(v => v.Name)]);

        var departments = await LookUpManager.GetDepartmentsAsync();

        // The predicate preselects the department whose Code equals the logged-in employee's
        // DeptId, so the employee has to be loaded before this call.
        DepartmentsDropdownController.UpdateData([.. departments.OrderBy(d => d.Desc)],
            d => d.Code == currentEmployee.DeptId);

        var warehouse = (await ItemsManager.GetWarehousesAsync()).OrderBy(w => w.Name).ToArray();

        WarehouseDropdownController.UpdateData(warehouse);

        var availableStatuses = await PurchaseOrdersManager.GetPoAvailableStatuses();
            
        // The index from TryGetOpenStatusIndex becomes the initial status selection, so the status
        // requirement in CanSave can already be met once loading finishes.
        int initialIndex = TryGetOpenStatusIndex(availableStatuses);
            
        StatusDropdownController.UpdateData(availableStatuses, initialIndex);

        // The empty property pattern matches only a non-null PoItem, so nothing is seeded when the
        // parameter carries no item; a seeded item is shown without the new label.
        switch (Param.PoItem)
        {
            case { } initialPoItem:
                UpdateItemsWithTotalRecalculation(() => ItemsCollection.Add(CreateFeedItemViewModel(initialPoItem, false)));
                break;
        }

        // A new order starts with no photo attached.
        CurrentPhotoPath = null;

        // The dropdown selections made above change what CanSave returns, so the save command is
        // told to query it again.
        SavePoCommand.NotifyCanExecuteChanged();
    }
    
    protected override async Task SavePurchaseOrder()
    {
        var selectedVendor = VendorsDropdownController.CurrentSelection.Result;
        var selectedDepartment = DepartmentsDropdownController.CurrentSelection.Result;
        var selectedWarehouse = WarehouseDropdownController.CurrentSelection.TryGetValue(out var wh) ? wh : null;

        await RunWithLoading(
            () => PurchaseOrdersManager.CreateNewPurchaseOrderAsync(selectedVendor,
                selectedDepartment,
                selectedWarehouse, PoStatusDropdown.SelectedOption, CurrentPhotoPath, Request,
                ItemsCollection.Select(vm => vm.GetItemSnapshot()).ToArray()));
        
        NavigateBack();
    }

    protected override void OnItemAdded(PoDetailBlueprint poDetailBlueprint)
    {
        // Items added later are inserted at index 0 so they appear above earlier ones, while the
        // seeded item is appended.
        UpdateItemsWithTotalRecalculation(() => ItemsCollection.Insert(0, CreateFeedItemViewModel(poDetailBlueprint, false)));
    }

    /// <summary>
    /// The item search is opened with the work order id from the parameter.
    /// </summary>
    protected override void AddItemAsync() => OpenItemSearchPageWithItemsFromOrder(Param.WorkOrderId);

    private void NavigateBack()
    {
        // With back navigation the page is popped and a success toast is shown here; the route
        // branch shows no toast from this class.
        if (Param.ShouldUseBackNavigation)
        {
            GoBack();
            Toast.ShowToast(AppStrings.CreatedPoMessage, CoreToastLength.Short, CoreToastTheme.Success);
        }
        else
        {
            NavigateTo(Veltenex.Mobile.Core.ViewModels.Navigation.NavigationRoutes.ItemDetailsAfterPoChanges);
        }
    }
}
