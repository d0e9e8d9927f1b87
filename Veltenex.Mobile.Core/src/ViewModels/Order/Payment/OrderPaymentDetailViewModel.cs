/*
 * Drives the order payments page. On load it recalculates tax and fetches stored cards, then reads
 * the order's payment state into formatted amounts and a newest-first transaction list. The
 * recalculated tax feeds the state query, and the returned balance and order id are copied into
 * the parameter handed to the new-payment page. The pay button acts as Calculate until a
 * recalculation succeeds. Cash and check entries can be deleted, and a successful-payment bus
 * message reloads the page.
 */
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.CreditCards;
using Veltenex.Mobile.Core.Managers.Order.Payments;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Bus;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Payment;

public class OrderPaymentDetailViewModel : BaseOrderHeaderFeedViewModel<OrderTransactionItemViewModel>
{
    /// <summary>
    /// Reused across reloads: InitPaymentFields refreshes its balance and order id each time, and
    /// TryPayAsync passes this same instance to the new-payment page.
    /// </summary>
    private readonly MakePaymentParameter MakePaymentParam = new();
    /// <summary>
    /// Set only by SwitchPayButton; it is true after a successful tax recalculation, and it makes
    /// the pay command navigate instead of recalculating.
    /// </summary>
    private bool IsReadyToPay;
    /// <summary>
    /// Counts consecutive pending-updates failures in TryRecalculatePaymentData; a successful
    /// recalculation resets it to zero, and the banner text changes from the fifth failure on.
    /// </summary>
    private int MmqErrorsCounter = 0;

    [Inject]
    public IOrderPaymentsManager OrderPaymentsManager { get; set; }

    [Inject]
    public IDialog Dialog { get; set; }

    [Inject]
    public IActionSheetService ActionSheetService { get; set; }

    [Inject]
    public ICreditCardsManager CreditCardsManager { get; set; }

    public OrderPaymentDetailViewModel()
    {
        Title = AppStrings.Payments;

        PayCommand = new AsyncRelayCommand(TryPayAsync, CanTryPay);
        RemoveTransactionCommand = new AsyncRelayCommand<OrderTransactionItemViewModel>(TryRemoveTransactionAsync);

        BusManager.Subscribe<OrderSuccessfulPaymentMessage>(this, OnSuccessfulPayment);
    }

    public override bool ShouldDisplayHistoricalViewNote => IsHistorical;

    public event EventHandler OnSuccessfulPaymentEvent;

    public string ServiceSubTotalTitle => AppStrings.ServiceSubTotal;
    public string ServiceSubTotal { get; private set; }

    public string TaxTitle => AppStrings.Tax;
    private decimal CurrentTax;
    public string Tax => CurrentTax.GetAmountWithSign();

    public string TotalAmountTitle => AppStrings.Total_Amount;
    public string TotalAmount { get; private set; }

    public string PaidToDateTitle => AppStrings.PaidToDate;
    public string PaidToDate { get; private set; }

    public string BalanceDueTitle => AppStrings.BalanceDue;
    public string BalanceDue { get; private set; }

    public string RecentTransactionsTitle => AppStrings.RecentTransactions;

    public string ButtonTitle { get; private set; }

    public IAsyncRelayCommand PayCommand { get; }

    public IRelayCommand RemoveTransactionCommand { get; }

    protected override string GetKebabMenuTitle()
    {
        return AppStrings.Payments;
    }

    public override OrderActionType PageActionType => OrderActionType.Payments;

    public async override Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(System.Threading.CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);
        // Recalculation has to run before ReloadAsync because the tax it stores in CurrentTax is
        // passed into the payment state query.
        await TryRecalculatePaymentData();
        await ReloadAsync();
    }

    private async Task ReloadAsync()
    {
        await InitPaymentFields();
    }

    private async Task InitPaymentFields()
    {
        // Uses the tax from the last recalculation, which is zero when recalculation failed; the
        // returned Tax then replaces CurrentTax.
        var data = await OrderPaymentsManager.GetOrderPaymentStateAsync(Param.OrderId, CurrentTax);

        ServiceSubTotal = data.ServiceSubTotal.GetAmountWithSign();
        CurrentTax = data.Tax;
        TotalAmount = data.TotalAmount.GetAmountWithSign();
        PaidToDate = data.PaidToDate.GetAmountWithSign();
        BalanceDue = data.BalanceDue.GetAmountWithSign();

        OnPropertyChanged(nameof(ServiceSubTotal));
        OnPropertyChanged(nameof(Tax));
        OnPropertyChanged(nameof(TotalAmount));
        OnPropertyChanged(nameof(PaidToDate));
        OnPropertyChanged(nameof(BalanceDue));

        ItemsCollection.ReplaceWith(
            data.Transactions.OrderByDescending(arg => arg.Date).
            Select(el => new OrderTransactionItemViewModel(el)));

        MakePaymentParam.BalanceDue = data.BalanceDue;
        MakePaymentParam.OrderId = Param.OrderId;

        // Re-evaluates CanTryPay so the button's enabled state matches the data that was just
        // loaded.
        PayCommand.NotifyCanExecuteChanged();
    }

    private void SwitchPayButton(bool canPay)
    {
        IsReadyToPay = canPay;
        // One command serves both labels; TryPayAsync reads IsReadyToPay to choose between
        // navigating and recalculating.
        ButtonTitle = canPay ? AppStrings.Pay : AppStrings.Calculate;
        OnPropertyChanged(nameof(ButtonTitle));
    }

    private async Task TryRecalculatePaymentData()
    {
        // The manager's pre-check decides whether a network recalculation is tried at all; only
        // NoError goes on to it.
        var calculationError = OrderPaymentsManager.CheckIfHasCalculationError(Param.OrderId);

        if (calculationError is OrderPaymentError.NoError)
        {
            // A null result falls through to the failure path below; calculationError is still
            // NoError there, so the switch's default branch shows the contact-backoffice banner.
            var taxAmount = await RunWithConnectivity.RunWithGifLoadingAnimation(RecalculatePaymentData, null, AppStrings.GenericErrorMessage);
            if (taxAmount != null)
            {
                CurrentTax = taxAmount.Value;
                SwitchPayButton(true);
                MmqErrorsCounter = 0;
                return;
            }
        }

        // Every failure leaves tax at zero and the button in Calculate mode, so the next tap
        // retries the calculation instead of paying.
        CurrentTax = 0;
        SwitchPayButton(false);

        switch (calculationError)
        {
            case OrderPaymentError.NoInternetConnection: ShowBanner(AppStrings.PaymentsOfflineErrorMessage); break;
            case OrderPaymentError.HasPendingUpdates:
                {
                    MmqErrorsCounter++;
                    // For example, the first four consecutive pending-updates failures show the
                    // contact-backoffice text, and the fifth and later ones show the
                    // pending-updates text until a success resets the counter.
                    var errorMessage = MmqErrorsCounter >= 5
                        ? AppStrings.PendingUpdatesPaymentErrorMessage
                        : AppStrings.ContactBackofficeMessage;
                    ShowBanner(errorMessage);
                }
                break;
            default: ShowBanner(AppStrings.ContactBackofficeMessage); break;
        }
    }

    private async Task<decimal?> RecalculatePaymentData()
    {
        // Stored cards are fetched alongside the tax request so both have finished before the pay
        // button becomes active; only the tax is returned.
        var finishedFetchCardsTask = CreditCardsManager.FetchOrderStoredCards(Param.OrderId);
        var taxesTask = OrderPaymentsManager.GetTaxAsync(Param.OrderId);

        await Task.WhenAll(taxesTask, finishedFetchCardsTask);

        return await taxesTask;
    }

    private void ShowBanner(string errorText)
    {
        InAppNotificationService.SetInAppNotificationError(errorText, ErrorBannerContainerIdentifier);
    }

    private bool CanTryPay()
    {
        if (IsHistorical)
        {
            return false;
        }

        return !IsOrderCompleted;
    }

    private async Task TryPayAsync()
    {
        if (IsReadyToPay)
        {
            // Makes sure stored cards are loaded before the new-payment page opens; the fetch runs
            // only when no cards are stored for this order.
            if (!CreditCardsManager.HasStoredCards(Param.OrderId))
            {
                await RunWithConnectivity.RunWithGifLoadingAnimation(() => CreditCardsManager.FetchOrderStoredCards(Param.OrderId), null, AppStrings.GenericErrorMessage);
            }

            this.NavigateTo(MakePaymentParam, NavigationRoutes.OrderNewPayment);
            return;
        }

        // When not ready, a tap acts as Calculate: it retries the recalculation and reloads the
        // totals.
        await TryRecalculatePaymentData();
        await ReloadAsync();
    }

    private async Task TryRemoveTransactionAsync(OrderTransactionItemViewModel item)
    {
        if (IsOrderCompleted)
        {
            return;
        }

        // Only cash and check entries can be deleted; other types, ScanCheck included, get no
        // action sheet.
        bool allowedToDelete = item.Type is TransactionType.Cash or TransactionType.Check;

        if (allowedToDelete)
        {
            var result = await ActionSheetService.ShowDeleteTransactionSheetAsync(item.GetDeleteTransactionTitle());
            if (result.TryGetValue(out OrderTransactionActionType value) && value == OrderTransactionActionType.Delete)
            {
                Dialog.WithDestructiveAction(
                    AppStrings.Delete,
                    AppStrings.DeletePaymentWarning,
                    () => DeletePaymentAsync(item.Id),
                    () => Task.CompletedTask,
                    AppStrings.Delete,
                    AppStrings.CancelButtonTitle);
            }
        }
    }

    private async Task DeletePaymentAsync(Guid argId)
    {
        await OrderPaymentsManager.RemoveTransactionAsync(Param.OrderId, argId);
        await ReloadAsync();
    }

    /// <summary>
    /// The event is raised before the reload, so listeners run while the totals still show the old
    /// balance.
    /// </summary>
    private async void OnSuccessfulPayment(OrderSuccessfulPaymentMessage obj)
    {
        OnSuccessfulPaymentEvent?.Invoke(this, EventArgs.Empty);
        await ReloadAsync();
        Toast.ShowToast(AppStrings.PaymentAdded,
            CoreToastLength.Short, CoreToastTheme.InAppText);
    }
}
