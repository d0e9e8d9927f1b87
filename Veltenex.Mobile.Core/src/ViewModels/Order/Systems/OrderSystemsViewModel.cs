/*
 * Shows the systems linked to an order under the shared order header and lets the user open one
 * for editing, create a new one, browse the client's systems to link one, or unlink one with a
 * long press. Editing and unlinking are ignored when the order is completed or historical. The
 * list reloads on initialization, after an unlink, and whenever a RefreshSystemsMessage is
 * published, which is how the edit and link pages report their changes.
 */
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Systems;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using TinyIoC;
using Mobile.Core.Utilities;

namespace Veltenex.Mobile.Core.ViewModels.Order.Systems;

public class OrderSystemsViewModel : BaseOrderHeaderFeedViewModel<OrderSystemItemViewModel>
{
    [Inject] public ISystemsManager SystemsManager { get; set; } = null!;
    [Inject] public IActionSheetService ActionSheetService { get; set; } = null!;
    
    public OrderSystemsViewModel()
    {
        Title = AppStrings.Systems;
        OpenAvailableSystemsPageCommand = new RelayCommand(OpenAvailableSystemsPage);
        CreateSystemCommand = new RelayCommand(CreateSystem);
        LongPressCommand = new AsyncRelayCommand<OrderSystemItemViewModel>(DetachSystemAsync);
        
        // Any RefreshSystemsMessage, whatever its sender, starts a reload that is not awaited
        // here.
        BusManager.Subscribe<RefreshSystemsMessage>(this, _ => LoadDataCommand.Execute());
    }
    
    #region Properties

    public override string EmptyViewTitle => AppStrings.NoSystemsTitle;
    
    /// <summary>
    /// The empty-state hint is blank when the order can no longer be changed.
    /// </summary>
    public override string EmptyViewDescription => IsOrderCompleted || IsHistorical  ? string.Empty : AppStrings.NoSystemsDescription;
    
    public IRelayCommand OpenAvailableSystemsPageCommand { get; }

    public IRelayCommand CreateSystemCommand { get; }
    
    public IAsyncRelayCommand<OrderSystemItemViewModel> LongPressCommand { get; }
    
    /// <summary>
    /// A new LinkedText is built on each read; its link opens the client systems page through the
    /// command.
    /// </summary>
    public LinkedText HintText => new(AppStrings.SystemsUsingHint,
        AppStrings.ViewAll,
        () => OpenAvailableSystemsPageCommand.Execute());

    public override OrderActionType PageActionType => OrderActionType.Systems;
    
    #endregion
    
    #region Override
    
    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync();
    }
    
    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);
        
        var systems = await SystemsManager.GetOrderSystems(Param.OrderId);
        ItemsCollection.ReplaceWith(systems.Select(system => new OrderSystemItemViewModel(system)));
    }
    
    protected override async Task OnItemSelectedAsync(OrderSystemItemViewModel item)
    {
        // Read-only orders ignore taps before the base handling runs.
        if (IsOrderCompleted || IsHistorical)
        {
            return;
        }
        
        await base.OnItemSelectedAsync(item);
        
        // Opens the form in edit mode with this row's entity.
        NavigateTo(new CreateOrEditSystemParam(item.SystemEntity, Param.OrderId), NavigationRoutes.OrderSystemEdit);
    }
    
    #endregion
    
    #region Private
    
    private void OpenAvailableSystemsPage()
    {
        NavigateTo(Param.OrderId, NavigationRoutes.OrderClientSystems);
    }
    
    private async Task DetachSystemAsync(OrderSystemItemViewModel arg)
    {
        if (IsOrderCompleted || IsHistorical)
        {
            return;
        }
        
        var actionSheetResult = await ActionSheetService.ShowOrderSystemActionSheetAsync(arg.SystemEntity.TypeDesc, isAttach: false);
        if (!actionSheetResult.HasResult) return;
        
         // Unlinks by system Id, then awaits a reload directly rather than relying on the bus
         // message.
         await SystemsManager.DetachSystemFromOrder(Param.OrderId, arg.SystemEntity.Id);
         await LoadDataCommand.ExecuteAsync();
         Toast.ShowToast(AppStrings.SystemUnlinked);
    }

    private void CreateSystem()
    {
        // Each call builds a new parameter, so every visit to the form gets a fresh system Id.
        NavigateTo(new CreateOrEditSystemParam(Param.OrderId), NavigationRoutes.OrderSystemEdit);
    }
    
    #endregion
}
