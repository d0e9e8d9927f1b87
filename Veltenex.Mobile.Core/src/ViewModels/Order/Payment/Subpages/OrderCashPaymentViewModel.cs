/*
 * Drives the cash payment page: the user confirms an amount, enters a required document number and
 * an optional memo, and the payment is recorded for the order. The amount text is parsed into
 * currentAmount on every set. Changes to the amount or the document number re-query PayCommand and
 * refresh the button title, which shows the amount. After the payments manager records the
 * payment, the page navigates back.
 */
using System.Runtime.CompilerServices;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Entities.MobileModels;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Order.Payments;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;

public class OrderCashPaymentViewModel : SMBasePageViewModel, IPageParameter<MakePaymentParameter>
{
    [Inject] public IOrderPaymentsManager OrderPaymentsManager { get; set; }

    private string amount;
    private string documentNumber;
    private string referenceMemo;
    private decimal currentAmount;

    public MakePaymentParameter Param { get; set; }

    public string Amount
    {
        get => amount;
        set
        {
            // Parsed before the helper runs, so the re-queried command and the refreshed title use
            // the new number.
            currentAmount = value.ParseAmount();
            SetPropertyAndUpdatePayButton(ref amount, value);
        }
    }

    public string AmountTitle => AppStrings.Amount;

    public string DocumentNumber
    {
        get => documentNumber;
        set => SetPropertyAndUpdatePayButton(ref documentNumber, value);
    }

    public int DocumentNumberMaxLength => 20;

    public string DocumentNumberTitle => AppStrings.DocumentNumber;

    public string ReferenceMemo
    {
        get => referenceMemo;
        // The memo is optional and plays no part in CanPay, so it uses plain SetProperty.
        set => SetProperty(ref referenceMemo, value);
    }

    public int ReferenceMemoMaxLength => 30;

    public string ReferenceMemoTitle => AppStrings.ReferenceMemo;

    public string OptionalPlaceholder => AppStrings.Optional;

    public string PayButtonTitle => string.Format(AppStrings.PayPattern, currentAmount.GetAmountWithSign());

    public IAsyncRelayCommand PayCommand { get; }

    public OrderCashPaymentViewModel()
    {
        PayCommand = new AsyncRelayCommand(PayAsync, CanPay);
    }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // Prefills from the order's balance due through the setter, which also parses it.
        Amount = Param.BalanceDue.GetAmountInCultureFormat();
    }

    private async Task PayAsync()
    {
        // GoBack runs only after this call completes without throwing.
        await OrderPaymentsManager.MakeCashPaymentAsync(Param.OrderId, currentAmount, DocumentNumber, ReferenceMemo);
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

    /// <summary>
    /// Any nonzero parsed amount with a non-blank document number enables paying; for example,
    /// amount 0 with document number A1 stays disabled.
    /// </summary>
    private bool CanPay()
    {
        return !string.IsNullOrWhiteSpace(Amount) && currentAmount != 0 &&
               !string.IsNullOrWhiteSpace(DocumentNumber);
    }
}
