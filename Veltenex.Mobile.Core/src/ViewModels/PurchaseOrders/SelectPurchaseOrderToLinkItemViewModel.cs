/*
 * Lists the purchase orders for the date selected in preferences, so the user can pick one to link
 * an item to. Loading raises the helper-text binding, fetches the orders, replaces the list and
 * then raises the count binding. Expanding or collapsing a row raises a view interaction. Picking
 * an order navigates to the edit screen and passes on the item blueprint and work order id from
 * Param.
 */
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using Veltenex.Mobile.Core.ViewModels.ViewInteractions;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders;

public class SelectPurchaseOrderToLinkItemViewModel : SMBaseFeedViewModel<PurchaseOrderItemViewModel>,
    IPageParameter<LinkItemToPoParameter>
{
    // service instances
    [Inject]
    public IPurchaseOrdersManager PurchaseOrdersManager { get; set; }

    [Inject]
    public IMobilePreferencesManager MobilePreferencesManager { get; set; }

    [Inject]
    public global::Mobile.Core.Utilities.IToast Toast { get; set; }

    public LinkItemToPoParameter Param { get; set; }

    public string Title => AppStrings.LinkToExistingPo;

    /// <summary>
    /// Depends on the preference date, so it is not cached; LoadDataAsync raises its change
    /// notification on every load.
    /// </summary>
    public string PurchaseOrdersScheduledTo => string.Format(AppStrings.PurchaseOrdersHelperTextFormat, MobilePreferencesManager.SelectedDateLocal.ToString(Constants.FormsDateFormat));

    /// <summary>
    /// Reads the current list count, so it has to be raised again after the list is replaced.
    /// </summary>
    public string PurchaseOrdersAmount => string.Format(AppStrings.PurchaseOrdersAmountPattern, ItemsCollection.Count);

    public IViewInteraction ListUpdatedInteraction => listUpdatedInteraction;

    /// <summary>
    /// Passed through ListUpdatedInteraction and raised whenever a row's expanded state changes.
    /// </summary>
    private readonly ViewInteraction listUpdatedInteraction = new();

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken = default)
    {
        await base.LoadDataAsync(cancellationToken);

        OnPropertyChanged(nameof(PurchaseOrdersScheduledTo));
        var poList = await PurchaseOrdersManager.GetPurchaseOrders(MobilePreferencesManager.SelectedDateLocal);

        // Each row gets ExpandedStatusChanged as a callback, which ties row expansion to the view
        // interaction.
        ItemsCollection.ReplaceWith(poList.Select(po => new PurchaseOrderItemViewModel(po, ExpandedStatusChanged)));
        OnPropertyChanged(nameof(PurchaseOrdersAmount));
    }

    private void ExpandedStatusChanged()
    {
        listUpdatedInteraction.Raise();
    }

    protected override async Task OnItemSelectedAsync(PurchaseOrderItemViewModel item)
    {
        await base.OnItemSelectedAsync(item);

        // Param must be set before an item is picked; NavSource tells the edit screen the item is
        // being linked to an existing PO.
        var param = new EditPoParameter()
        {
            PoId = item.PoId,
            PoItem = Param.PoItem,
            WorkOrderId = Param.WorkOrderId,
            NavSource = EditPoParameter.EditSource.LinkItemToExistingPo
        };
        NavigateTo(param, NavigationRoutes.EditPurchaseOrder);
    }
}
