/*
 * Drives the purchase orders tab for the date chosen in MobilePreferencesManager. Loading runs on
 * initialization and whenever a date-change or purchase-orders-updated message arrives. Each load
 * fetches that date's orders and replaces the list with item view models. Those items report
 * expand toggles back here, which raises ListUpdatedInteraction. Selecting an item opens it for
 * editing, and the create command opens a new order page.
 */
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities.PurchaseOrders;
using Veltenex.Mobile.Core.Managers.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using Veltenex.Mobile.Core.ViewModels.ViewInteractions;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.Preferences.Messages;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;

public class PurchaseOrdersViewModel : SMBaseFeedViewModel<PurchaseOrderItemViewModel>, IEmptyStateAwareViewModel
{
    // Manager
    [Inject]
    public IPurchaseOrdersManager PurchaseOrdersManager { get; set; }
    
    [Inject]
    public IMobilePreferencesManager MobilePreferencesManager { get; set; }

    [Inject]
    public IToast Toast { get; set; }
    
    // Subviewmodels    
    private ViewInteraction listUpdatedInteraction;

    public PurchaseOrdersViewModel()
    {
        listUpdatedInteraction = new ViewInteraction();
        CreateNewPurchaseOrderCommand = new RelayCommand(CreateNewPurchaseOrder);
        // Both subscriptions are made in the constructor, so messages are handled from creation
        // on, even before InitializeAsync.
        BusManager.Subscribe<CurrentDateUpdatedMessage>(this, UpdatePurchaseOrders);
        BusManager.Subscribe<PurchaseOrdersUpdatedMessage>(this, UpdatePurchaseOrders);
    }

    private void UpdatePurchaseOrders(CurrentDateUpdatedMessage obj)
    {
        // Fire-and-forget: the date-change handler starts loading without waiting, unlike the
        // awaited purchase-orders handler below.
        LoadDataCommand.Execute(null);
    }
    private async void UpdatePurchaseOrders(PurchaseOrdersUpdatedMessage obj)
    {
        await LoadDataCommand.ExecuteAsync(null);
    }

    // Formatted properties
    public string Title => AppStrings.PurchaseOrders;
    /// <summary>
    /// Recomputed from the current selected date on each read. LoadDataAsync raises its change, so
    /// the header follows date switches.
    /// </summary>
    public string PurchaseOrdersScheduledTo => string.Format(AppStrings.PurchaseOrdersHelperTextFormat, MobilePreferencesManager.SelectedDateLocal.ToString(Constants.FormsDateFormat));

    // Commands
    public IRelayCommand CreateNewPurchaseOrderCommand { get; }

    public string EmptyViewTitle => AppStrings.NoPurchaseOrdersTitle;
    public string EmptyViewDescription => AppStrings.NoPurchaseOrdersDescription;

    public IViewInteraction ListUpdatedInteraction => listUpdatedInteraction;
    
    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        await LoadDataCommand.ExecuteAsync(null);
    }
    
    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);
        OnPropertyChanged(nameof(PurchaseOrdersScheduledTo));
        // A cancelled load stops before fetching and leaves the existing items in place.
        if(cancellationToken.IsCancellationRequested) return;
        
        PurchaseOrderWrapper[] purchaseOrders = await PurchaseOrdersManager.GetPurchaseOrders(MobilePreferencesManager.SelectedDateLocal);

        // Every item gets the same callback, so toggling any row raises the one list interaction.
        ItemsCollection.ReplaceWith(purchaseOrders.Select((po) => new PurchaseOrderItemViewModel(po, ExpandedStatusChanged)));
    }

    private void ExpandedStatusChanged()
    {
        listUpdatedInteraction.Raise();
    }
    
    protected override async Task OnItemSelectedAsync(PurchaseOrderItemViewModel item)
    {
        await base.OnItemSelectedAsync(item);

        // Marks the edit page as opened from this list and passes the selected order's id.
        var parameter = new EditPoParameter() { PoId = item.PoId, NavSource = EditPoParameter.EditSource.ViewPoFromList};
        NavigateTo(parameter, NavigationRoutes.EditPurchaseOrder);
    }

    private void CreateNewPurchaseOrder()
    {
        // Requests back navigation on the new order page.
        var parameter = new CreateNewPoParameter
        {
            ShouldUseBackNavigation = true
        };
        NavigateTo(parameter, NavigationRoutes.CreateNewPurchaseOrder);
    }
}
