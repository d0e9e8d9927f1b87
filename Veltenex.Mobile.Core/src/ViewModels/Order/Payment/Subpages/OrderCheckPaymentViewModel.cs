/*
 * Drives the check payment page, which either records check details entered by hand or starts a
 * check scanning session and opens the scanner page. Manual recording works like cash: the amount
 * text is parsed into currentAmount, and changes to the amount or check number re-query
 * PayCommand. Scanning needs a connection, creates a cancellation token source and asks the
 * scanner facade to start a session for the order before navigating. A
 * CheckScanningFinishedMessage sends the page back directly, while the overridden GoBack cancels
 * the token and resets the scanner session first.
 */
using System.Runtime.CompilerServices;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities.MobileModels;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.CheckScanner;
using Veltenex.Mobile.Core.Managers.Order.Payments;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;

namespace Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;

public class OrderCheckPaymentViewModel : SMBasePageViewModel, IPageParameter<MakePaymentParameter>
{
    [Inject] public IOrderPaymentsManager OrderPaymentsManager { get; set; }

    [Inject] public IConnectivityStatus ConnectivityStatus { get; set; }

    [Inject] public IDialog Dialog { get; set; }

    [Inject] public ICheckScannerFacade CheckScannerFacade { get; set; }

    [Inject] public RunWithConnectivityVeltenex RunWithConnectivity { get; set; }

    public string ScanCheckTitle => AppStrings.ScanAndProcessCheck;

    public string ManualInputTitle => AppStrings.ManuallyRecordCheckDetails;

    public IAsyncRelayCommand ScanCheckCommand { get; }

    public int CheckNumberMaxLength = 20;

    private string amount;
    private string checkNumber;
    private string referenceMemo;
    private decimal currentAmount;
    /// <summary>
    /// Created for each scan attempt and kept so GoBack can cancel a session start that is still
    /// running; null until the first attempt.
    /// </summary>
    private CancellationTokenSource? ScannerCancellationTokenSource;

    public OrderCheckPaymentViewModel()
    {
        PayCommand = new AsyncRelayCommand(PayAsync, CanPay);
        ScanCheckCommand = new AsyncRelayCommand(OpenCheckScanner);

        // The finish message ends the flow by leaving this page.
        BusManager.Subscribe<CheckScanningFinishedMessage>(this, OnScanFinishedMessage);
    }

    public MakePaymentParameter Param { get; set; }

    public string Amount
    {
        get => amount;
        set
        {
            // Parsed before the helper runs, so the re-queried command sees the new amount.
            currentAmount = value.ParseAmount();
            SetPropertyAndUpdatePayButton(ref amount, value);
        }
    }

    public string AmountTitle => AppStrings.Amount;

    public string CheckNumber
    {
        get => checkNumber;
        set => SetPropertyAndUpdatePayButton(ref checkNumber, value);
    }

    public string CheckNumberTitle => AppStrings.CheckNumber;

    public string ReferenceMemo
    {
        get => referenceMemo;
        set => SetProperty(ref referenceMemo, value);
    }

    public int ReferenceMemoMaxLength => 30;

    public string ReferenceMemoTitle => AppStrings.ReferenceMemo;

    public string OptionalPlaceholder => AppStrings.Optional;

    public string PayButtonTitle => AppStrings.RecordCheck;

    public IAsyncRelayCommand PayCommand { get; }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        Amount = Param.BalanceDue.GetAmountInCultureFormat();
    }

    private async Task PayAsync()
    {
        // The overridden GoBack runs afterwards, so recording a check also cancels any pending
        // start and resets the scanner session.
        await OrderPaymentsManager.MakeCheckPaymentAsync(Param.OrderId, currentAmount, CheckNumber, ReferenceMemo);
        GoBack();
    }

    private void SetPropertyAndUpdatePayButton<T>(ref T field, T newValue,
        [CallerMemberName] string? propertyName = null)
    {
        var result = SetProperty(ref field, newValue, propertyName);
        if (result)
        {
            PayCommand.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(PayButtonTitle));
        }
    }

    private bool CanPay()
    {
        // Any nonzero parsed amount plus a non-blank check number enables recording.
        return !string.IsNullOrWhiteSpace(Amount) && currentAmount != 0 && !string.IsNullOrWhiteSpace(CheckNumber);
    }

    private async Task OpenCheckScanner()
    {
        // Offline users get a dialog whose OK action does nothing, and no session is started.
        if (!ConnectivityStatus.IsConnected())
        {
            Dialog.WithOkButton(
                ScannerStrings.NoInternetTitle,
                ScannerStrings.NoInternetDescription,
                () => { });
            return;
        }
        // A new source for each attempt, so cancelling one attempt does not affect a later one.
        ScannerCancellationTokenSource = new CancellationTokenSource();
        var success = await RunWithConnectivity.RunWithGifLoadingAnimation(
            async () => await CheckScannerFacade.TryStartScanningSession(Param.OrderId, ScannerCancellationTokenSource.Token));
        // If the session fails to start, the user stays on this page.
        if (!success)
        {
            return;
        }

        var param = new CheckScannerParam
        {
            Amount = (double)Param.BalanceDue
        };
        NavigateTo(param, NavigationRoutes.OrderCheckScanner);
    }

    protected override void GoBack()
    {
        // Cancels a pending session start and resets the facade before leaving the page.
        ScannerCancellationTokenSource?.Cancel();

        CheckScannerFacade.ResetSession();
        base.GoBack();
    }

    private void OnScanFinishedMessage(CheckScanningFinishedMessage a)
    {
        // Calls the base navigation directly, so no cancellation or session reset happens on this
        // path.
        base.GoBack();
    }
}
