/*
 * Lists the forms of an order, most recently modified first, and handles taps, long presses and
 * the create button. Initialization fetches the work order to get its address, which becomes the
 * kebab menu title, before forms load. Opening or creating a form first requires the forms lookups
 * to be ready. Opening also requires a viewable form and, unless its status is "Complete", a
 * connection. A long press offers deletion behind a confirmation dialog and then reloads; a
 * RefreshFormsMessage on the bus also reloads.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Veltenex.Mobile.Core.Managers.Form;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using TinyIoC;
using Mobile.Core.Utilities;

namespace Veltenex.Mobile.Core.ViewModels.Order.Forms;

public class OrderFormsViewModel : BaseOrderHeaderFeedViewModel<OrderFormItemViewModel>
{
    #region Fields

    /// <summary>
    /// Holds the full work order address, filled in InitializeAsync. It is null until then.
    /// </summary>
    private string Location;

    #endregion

    #region Properties

    [Inject]
    public IFormsManager FormsManager { get; set; }

    [Inject]
    public IActionSheetService ActionSheetService { get; set; }

    [Inject]
    public IDialog Dialog { get; set; }

    [Inject]
    public IConnectivityStatus ConnectivityStatus { get; set; }

    public IAsyncRelayCommand CreateNewFormCommand { get; }

    public IAsyncRelayCommand<OrderFormItemViewModel> LongPressCommand { get; }

    protected override string GetKebabMenuTitle() => Location;

    public override OrderActionType PageActionType => OrderActionType.Forms;

    public override string EmptyViewTitle => AppStrings.NoFormsTitle;

    /// <summary>
    /// The prompt to create a form appears only when the order is neither completed nor historical;
    /// otherwise the description is empty.
    /// </summary>
    public override string EmptyViewDescription => !IsOrderCompleted && !IsHistorical
        ? AppStrings.NoFormsDescription
        : string.Empty;

    #endregion

    #region Constructors

    public OrderFormsViewModel()
    {
        Title = AppStrings.Forms;
        CreateNewFormCommand = new AsyncRelayCommand(CreateNewForm);
        LongPressCommand = new AsyncRelayCommand<OrderFormItemViewModel>(ModifyFormAsync);

        BusManager.Subscribe<RefreshFormsMessage>(this, OnFormsRefresh);
    }

    #endregion

    #region Page Life Cycle

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        var workOrder = await WorkOrderManager.GetWorkOrderAsync(Param.OrderId);
        // Location is set before the first load so the kebab title is ready. Param must already be
        // set at this point.
        Location = workOrder.Address.GetFullAddress();

        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        // This is raised on each load so the description reflects the order flags after the base
        // load.
        OnPropertyChanged(nameof(EmptyViewDescription));

        var orderForms = await FormsManager.GetOrderForms(Param.OrderId);
        // Forms without a modified date sort last, because null compares lowest under descending
        // order.
        ItemsCollection.ReplaceWith(
            orderForms
                .OrderByDescending(f => f.ModifiedDate)
                .Select((form) => new OrderFormItemViewModel(Param.OrderId, form)));

        OnPropertyChanged(nameof(LoadDataAsync));
    }

    #endregion

    #region Events

    protected override async Task OnItemSelectedAsync(OrderFormItemViewModel item)
    {
        await base.OnItemSelectedAsync(item);
        // In read-only access mode a tap does nothing and shows no message.
        if (IsReadOnlyAccessMode)
        {
            return;
        }

        if (!item.IsViewable)
        {
            return;
        }

        // Lookups are checked before connectivity, so missing lookups show the banner even when
        // the device is offline.
        if (!await FormsManager.AreFormsLookupsReadyForUse())
        {
            ShowLookupTableBanner();
            return;
        }

        // Only forms whose raw status is exactly "Complete" (case-sensitive) open offline. Every
        // other status needs a connection; otherwise an OK dialog explains why.
        if (item.Entity.Status != "Complete" && !ConnectivityStatus.IsConnected())
        {
            Dialog.WithOkButton(
                FormsManagerStrings.Attention,
                FormsManagerStrings.EditDraftsOfflineErr,
                () => { });
            return;
        }

        var openFormParameter = new OrderOpenFormNavigationParameter(
            CurrentOrder.Id,
            item.Entity);

        this.NavigateTo(openFormParameter, NavigationRoutes.OrderFormsOpenForm);
    }

    #endregion

    #region Private Methods

    private async Task CreateNewForm()
    {
        if (!await FormsManager.AreFormsLookupsReadyForUse())
        {
            ShowLookupTableBanner();
            return;
        }

        // The first client of the order is used. First throws if the order has no client.
        var openFormsParameter = new OrderFormsOpenTemplatesNavigationParameter(CurrentOrder.Id, CurrentOrder.Client.First().Id);

        this.NavigateTo(openFormsParameter, NavigationRoutes.OrderFormsTemplates);
    }

    private void ShowLookupTableBanner()
    {
        InAppNotificationService.SetInAppNotificationError(
            FormsManagerStrings.FormsLookupDownloadError,
            ErrorBannerContainerIdentifier);
    }

    /// <summary>
    /// This uses the same read-only guard as tapping. A form whose status does not allow deletion
    /// gets no action sheet at all.
    /// </summary>
    private async Task ModifyFormAsync(OrderFormItemViewModel item)
    {
        if (IsReadOnlyAccessMode)
        {
            return;
        }

        if (!item.IsDeletable)
        {
            return;
        }

        var result = await ActionSheetService.ShowDeleteFormActionSheetAsync(item.Title);
        // Dismissing the sheet returns no value, and nothing happens.
        if (!result.TryGetValue(out var actionType))
        {
            return;
        }

        switch (actionType)
        {
            case OrderFormsActionType.DeleteForm:
                // Deletion runs only after the user confirms. The toast follows the delete, and
                // the list is reloaded directly through LoadDataAsync with a default token;
                // cancelling does nothing.
                Dialog.WithDestructiveAction(
                    AppStrings.DeleteForm,
                    AppStrings.DeleteFormConfirmationMessage,
                    async () =>
                    {
                        await FormsManager.DeleteForm(CurrentOrder.Id, item.Entity);
                        Toast.ShowToast(AppStrings.FormDeleted);
                        await LoadDataAsync(default);
                    },
                    () => Task.CompletedTask,
                    AppStrings.Delete,
                    AppStrings.CancelButtonTitle
                );
                break;
        }
    }

    /// <summary>
    /// The bus handler returns void, so the publisher does not wait for the reload the command
    /// performs.
    /// </summary>
    private async void OnFormsRefresh(RefreshFormsMessage obj)
    {
        await LoadDataCommand.ExecuteAsync(null);
    }

    #endregion
}
