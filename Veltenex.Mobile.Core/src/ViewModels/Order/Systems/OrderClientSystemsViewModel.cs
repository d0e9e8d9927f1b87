/*
 * Lists the client systems that can go on an order, whose Guid arrives as the page parameter, and
 * lets the user link one to the order with a long press. InitializeAsync words the hint for a
 * quote or an order, then loads the list through the connectivity wrapper with a loading
 * animation. A confirmed long press attaches the system, returns to the previous page and
 * publishes RefreshSystemsMessage, so the order's system list reloads.
 */
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Systems;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Systems;

public class OrderClientSystemsViewModel : SMBaseFeedViewModel<OrderSystemItemViewModel>, IPageParameter<Guid>
{
    [Inject] public ISystemsManager SystemsManager { get; set; } = null!;
    [Inject] public IWorkOrderManager WorkOrderManager { get; set; } = null!;
    [Inject] public IToast Toast { get; set; } = null!;
    [Inject] public IActionSheetService ActionSheetService { get; set; } = null!;
    [Inject] public RunWithConnectivityVeltenex RunWithConnectivity { get; set; } = null!;

    public OrderClientSystemsViewModel()
    {
       LongPressCommand = new AsyncRelayCommand<OrderSystemItemViewModel>(AttachSystemAsync);
    }
    
    #region Properties
    
    public Guid Param { get; set; }
    
    public IAsyncRelayCommand<OrderSystemItemViewModel> LongPressCommand { get; }
    
    public string Title => AppStrings.ClientSystems;
    
    public string HintText { get; private set; } = null!;

    public string EmptyViewTitle => AppStrings.EmptyOrderClientSystemsTitle;
    
    public string EmptyViewDescription => AppStrings.EmptyOrderClientSystemsDescription;

    #endregion

    #region Override

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        var order = await WorkOrderManager.GetWorkOrderAsync(Param);
        HintText = string.Format(AppStrings.ClientSystemsHintMessage,
            order.IsQuote ? AppStrings.Quote : AppStrings.Order);
        OnPropertyChanged(nameof(HintText));
        
        await LoadDataCommand.ExecuteAsync();
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        // A null result becomes an empty array, so ReplaceWith receives an empty sequence rather
        // than null and the list is cleared.
        var clientSystems = await RunWithConnectivity.RunWithGifLoadingAnimation(() =>
            SystemsManager.GetOrderClientSystems(Param)) ?? Array.Empty<Entities.System>();
            
        ItemsCollection.ReplaceWith(clientSystems.Select(system => new OrderSystemItemViewModel(system)));
    }
    
    #endregion
    
    #region Private

    /// <summary>
    /// The action sheet is labelled with the system's type description; dismissing it without a
    /// result leaves everything unchanged.
    /// </summary>
    private async Task AttachSystemAsync(OrderSystemItemViewModel arg)
    {
        var actionSheetResult = await ActionSheetService.ShowOrderSystemActionSheetAsync(arg.SystemEntity.TypeDesc, isAttach: true);
        if (!actionSheetResult.HasResult) return;

        await SystemsManager.AttachSystemToOrder(Param, arg.SystemEntity);
        
        // Leaves this page only after the attach call has completed; the message published next
        // makes OrderSystemsViewModel reload.
        GoBack();
        
        BusManager.Publish(new RefreshSystemsMessage(this));
        Toast.ShowToast(AppStrings.SystemLinked);
    }

    #endregion
}

/// <summary>
/// Row model shared by the client and order system lists; all its values are computed once in the
/// constructor.
/// </summary>
public class OrderSystemItemViewModel : SMFeedItemViewModel
{
    public OrderSystemItemViewModel(Entities.System system)
    {
        SystemEntity = system;
        // Plain string concatenation, so a null SerialNo shows just the prefix.
        SerialNumber = AppStrings.SerialNumberPrefix + system.SerialNo;
        Title = VeltenexExtensions.GetSystemTitle(system);
        Description = system.Desc;
        Location = system.Location;
    }
    
    /// <summary>
    /// Kept so that long-press and selection handlers can act on the underlying entity.
    /// </summary>
    public Entities.System SystemEntity { get; }
    
    public string SerialNumber { get; }
    
    public string Title { get; }
    
    public string Description { get; }
    
    public string Location { get; }
}
