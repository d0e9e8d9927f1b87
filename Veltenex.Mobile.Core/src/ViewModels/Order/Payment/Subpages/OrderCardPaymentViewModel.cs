/*
 * Drives the card payment page, which pays an order either by entering card and billing details or
 * by charging a stored card. The amount text is parsed into currentAmount on every set, and each
 * field change re-queries both pay commands through SetPropertyAndUpdatePayButton. Manual payment
 * gets a payment URL from the payments manager and navigates to a page with it. Stored-card
 * payment charges the selected card directly and publishes OrderSuccessfulPaymentMessage on
 * success. CurrentSelectedCardItem is filled from the preferred stored card at startup and
 * replaced by OrderSelectCardMessage from the card-selection page. Param must be set before
 * InitializeAsync runs.
 */
using System.Runtime.CompilerServices;
using Mobile.Core.Bus;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.InAppNotification;
using Veltenex.Mobile.Core.Entities.Inputs;
using Veltenex.Mobile.Core.Entities.MobileModels;
using Veltenex.Mobile.Core.Managers.CreditCards;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Order.Payments;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Navigation.Parameters;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;

public class OrderCardPaymentViewModel : SMBasePageViewModel, IPageParameter<MakePaymentParameter>
{
    [Inject] public IWorkOrderManager WorkOrderManager { get; set; }

    [Inject] public IOrderPaymentsManager OrderPaymentsManager { get; set; }

    [Inject] public RunWithConnectivityVeltenex RunWithConnectivity { get; set; }

    [Inject] public IConnectivityStatus ConnectivityStatus { get; set; }

    [Inject] public ICreditCardsManager CreditCardsManager { get; set; }

    [Inject] public IInAppNotificationService InAppNotificationService { get; set; }

    private string amount;
    private string nameOnCard;
    private string billingAddress;
    private string city;
    private string zip;
    private bool saveCardForLater;
    private bool saveCardAsPreferred;
    /// <summary>
    /// Numeric value of Amount, kept in step by the Amount setter; the commands, the payment calls
    /// and the pay title read this value rather than the text.
    /// </summary>
    private decimal currentAmount;
    private bool useStoredCardViewDisplayed;

    public MakePaymentParameter Param { get; set; }

    public string Amount
    {
        get => amount;
        set
        {
            // Parsed before the helper runs, so the commands it re-queries see the new number
            // rather than the previous one.
            currentAmount = value.ParseAmount();
            SetPropertyAndUpdatePayButton(ref amount, value);
            // The pay title is built from currentAmount, so it is raised on every set, even when
            // the text did not change.
            OnPropertyChanged(nameof(PayWithCardButtonTitle));
        }
    }

    public string AmountTitle => AppStrings.Amount;

    public string NameOnCard
    {
        get => nameOnCard;
        set => SetPropertyAndUpdatePayButton(ref nameOnCard, value);
    }

    public string NameOnCardTitle => AppStrings.NameOnCard;

    public string BillingAddress
    {
        get => billingAddress;
        set => SetPropertyAndUpdatePayButton(ref billingAddress, value);
    }

    public string BillingAddressTitle => AppStrings.BillingAddress;

    public string City
    {
        get => city;
        set => SetPropertyAndUpdatePayButton(ref city, value);
    }

    public string CityTitle => AppStrings.City;

    public string Zip
    {
        get => zip;
        set => SetPropertyAndUpdatePayButton(ref zip, value);
    }

    public string ZipTitle => AppStrings.Zip;

    public DropdownItemsCollection StateDropdown { get; }

    public string StateTitle => AppStrings.State;
    public string OrTitle => AppStrings.OrString;

    public bool SaveCardForLater
    {
        get => saveCardForLater;
        set
        {
            SetPropertyAndUpdatePayButton(ref saveCardForLater, value);
            OnPropertyChanged(nameof(SaveCardForLater));
        }
    }

    public string SaveCardForLaterHint => AppStrings.SaveCardMessage;

    public bool SaveCardAsPreferred
    {
        get => saveCardAsPreferred;
        set => SetPropertyAndUpdatePayButton(ref saveCardAsPreferred, value);
    }

    public string SaveCardAsPreferredTitle => AppStrings.SaveCardPreferredTitle;

    public string SaveCardAsPreferredMessage => AppStrings.SaveCardPreferredMessage;

    public string PayButtonTitle => AppStrings.CardDetails;

    public IAsyncRelayCommand PayCommand { get; }

    public IAsyncRelayCommand PayWithStoredCardCommand { get; }

    public IRelayCommand EnterNewCardManuallyCommand { get; }

    public IRelayCommand SelectCardCommand { get; }

    public string FromCardTitle => AppStrings.FromCardTitle;

    /// <summary>
    /// The stored card shown on the page, created once and changed in place; while HasValue is
    /// false, stored-card payment and card selection are disabled.
    /// </summary>
    public StoredCardItemViewModel CurrentSelectedCardItem { get; }

    public string PayWithCardButtonTitle => string.Format(AppStrings.PayPattern, currentAmount.GetAmountWithSign());

    public string EnterCardManuallyTitle => AppStrings.EnterCardManually;

    /// <summary>
    /// Container that receives error banners from stored-card payment; it is assigned from outside,
    /// because nothing in this class sets it.
    /// </summary>
    public int ErrorBannerContainerIdentifier { get; set; }

    /// <summary>
    /// Allows only digits and hyphens, and an empty string also matches because of the star
    /// quantifier.
    /// </summary>
    public readonly string ZipCodePattern;

    public OrderCardPaymentViewModel()
    {
        ZipCodePattern = "^[0-9\\-]*$";
        StateDropdown = new DropdownItemsCollection();
        CurrentSelectedCardItem = new StoredCardItemViewModel();
        // Can-execute checks read the current field values but are only re-queried when
        // NotifyCanExecuteChanged is called, so setters and card updates call it explicitly.
        PayCommand = new AsyncRelayCommand(PayAsync, CanPay);
        PayWithStoredCardCommand = new AsyncRelayCommand(PayWithStoredCard, CanPayWithStoredCard);
        EnterNewCardManuallyCommand = new RelayCommand(SwitchToManualInput);
        SelectCardCommand = new RelayCommand(NavigateToCardSelection, HasSelectedCard);
        // State selection does not go through SetPropertyAndUpdatePayButton, so PayCommand is
        // re-queried here; stored-card payment does not depend on the state.
        StateDropdown.CurrentSelectionChanged += PayCommand.NotifyCanExecuteChanged;
        // Receives the choice made on the selection page opened by NavigateToCardSelection.
        BusManager.Subscribe<OrderSelectCardMessage>(this, OnCardSelected);
    }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // Goes through the Amount setter, so currentAmount, the pay title and both commands update
        // from the order's balance due.
        Amount = Param.BalanceDue.GetAmountInCultureFormat();

        var states = WorkOrderManager.GetStates();
        StateDropdown.ReplaceWith(states);

        var cards = await CreditCardsManager.GetOrderStoredCards(Param.OrderId);
        // Prefers the preferred card, else the first card. With cards A and B where only B is
        // preferred, B is picked; if none is preferred, A is picked; an empty list leaves the item
        // without a value.
        var preferredCard = cards.FirstOrDefault(c => c.IsPreferred) ?? cards.FirstOrDefault();
        if (preferredCard != null)
        {
            // The single-argument UpdateFrom marks the item selected only when the card is
            // preferred, so a fallback first card is shown unselected.
            CurrentSelectedCardItem.UpdateFrom(preferredCard);
            // The item is changed in place, so both card commands have to be re-queried
            // explicitly.
            PayWithStoredCardCommand.NotifyCanExecuteChanged();
            SelectCardCommand.NotifyCanExecuteChanged();
        }
    }

    private async Task PayAsync()
    {
        // State comes from the dropdown and the amount from the parsed value; the save flags are
        // passed through as entered.
        var input = new PaymentCreditCardUserInput
        {
            Id = Param.OrderId,
            Amount = currentAmount,
            Name = NameOnCard,
            Address = BillingAddress,
            City = City,
            State = StateDropdown.SelectedOption,
            PostalCode = Zip,
            SaveCard = SaveCardForLater,
            PreferredCard = SaveCardAsPreferred
        };

        var paymentUrl = await RunWithConnectivity
            .RunOfflineConnectivityWithGifAnimation(ConnectivityStatus, async () =>
                await OrderPaymentsManager.GetCardPaymentUrlAsync(input), true, null, AppStrings.GenericErrorMessage);
        // Navigation happens only when a URL came back; otherwise the page stays as it is.
        if (paymentUrl != null)
        {
            // The input travels with the URL, so the next page has the order and payment details.
            var param = PaymentCreditCardParameter.Create(Param.OrderId, input, paymentUrl);
            NavigateTo(param, NavigationRoutes.OrderCardPayment);
        }
    }

    private async Task PayWithStoredCard()
    {
        // Checked first, so an offline attempt shows the stored-card-specific banner and never
        // reaches the payment call.
        if (!ConnectivityStatus.IsConnected())
        {
            InAppNotificationService.SetInAppNotificationError(AppStrings.StoredCardPaymentNoConnectionMessage, ErrorBannerContainerIdentifier);
            return;
        }

        var paymentResult = await RunWithConnectivity.RunOfflineConnectivityWithGifAnimation(
            ConnectivityStatus,
            MakeStoredCreditCardPaymentAsync,
            true,
            null,
            AppStrings.GenericErrorMessage);
        // On success, OrderSuccessfulPaymentMessage is broadcast for other listeners; on failure,
        // the returned message is shown in this page's banner container.
        var (ok, errorMessage) = paymentResult;
        if (ok)
        {
            BusManager.Publish(new OrderSuccessfulPaymentMessage(this));
        }
        else
        {
            InAppNotificationService.SetInAppNotificationError(errorMessage, ErrorBannerContainerIdentifier);
        }
    }

    /// <summary>
    /// Any exception from the payment call becomes a failed result with a generic stored-card
    /// message, so exception details never reach the banner.
    /// </summary>
    private async Task<(bool Ok, string? ErrorMessage)> MakeStoredCreditCardPaymentAsync()
    {
        try
        {
            await OrderPaymentsManager.MakeStoredCreditCardPaymentAsync(Param.OrderId, CurrentSelectedCardItem.Id, currentAmount);
            return (true, null);
        }
        catch (Exception)
        {
            return (false, AppStrings.StoredCardPaymentGeneralErrorMessage);
        }
    }

    /// <summary>
    /// Sets a backing field and re-queries both pay commands only when SetProperty reports an
    /// actual change. Both commands are refreshed because both depend on the amount.
    /// </summary>
    private void SetPropertyAndUpdatePayButton<T>(ref T field, T newValue,
        [CallerMemberName] string? propertyName = null)
    {
        var result = SetProperty(ref field, newValue, propertyName);
        if (result)
        {
            PayCommand.NotifyCanExecuteChanged();
            PayWithStoredCardCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Manual payment needs a positive amount and every billing field filled. For example, amount
    /// 10 with an empty Zip stays disabled, and an amount of 0 or below disables it whatever the
    /// other fields hold.
    /// </summary>
    private bool CanPay()
    {
        return !string.IsNullOrWhiteSpace(Amount) && currentAmount > 0 &&
               !string.IsNullOrWhiteSpace(NameOnCard) &&
               !string.IsNullOrWhiteSpace(BillingAddress) &&
               !string.IsNullOrWhiteSpace(City) &&
               StateDropdown.HasSelection() &&
               !string.IsNullOrWhiteSpace(Zip);
    }

    /// <summary>
    /// Ignores the billing fields and needs only a positive amount and a loaded card.
    /// </summary>
    private bool CanPayWithStoredCard()
    {
        return !string.IsNullOrWhiteSpace(Amount) && currentAmount > 0 && CurrentSelectedCardItem.HasValue;
    }

    /// <summary>
    /// Clears the stored card, which disables stored-card payment until a card is loaded again.
    /// </summary>
    private void SwitchToManualInput()
    {
        CurrentSelectedCardItem.Reset();
        PayWithStoredCardCommand.NotifyCanExecuteChanged();
    }

    private async void OnCardSelected(OrderSelectCardMessage obj)
    {
        // Adding a new card means manual entry, with saving turned on and preferred turned off.
        if (obj.AddNewCard)
        {
            SwitchToManualInput();
            SaveCardForLater = true;
            SaveCardAsPreferred = false;
            return;
        }

        // Cards are fetched again and matched by id; an id that is not in the current list leaves
        // the shown card unchanged.
        var storedCards = await CreditCardsManager.GetOrderStoredCards(Param.OrderId);
        var selectedCard = storedCards.FirstOrDefault(card => card.Id == obj.SelectedCardId);

        if (selectedCard == null)
        {
            return;
        }

        // Through the single-argument UpdateFrom, the picked card is marked selected only if it is
        // the preferred card.
        CurrentSelectedCardItem.UpdateFrom(selectedCard);
        PayWithStoredCardCommand.NotifyCanExecuteChanged();
    }

    private void NavigateToCardSelection()
    {
        // Passes the current card's id so the selection page can mark that card.
        var param = new OrderSelectCardViewModel.NavParam(Param.OrderId, CurrentSelectedCardItem.Id);
        NavigateTo(param, NavigationRoutes.OrderPaymentCardSelection);
    }

    private bool HasSelectedCard()
    {
        return CurrentSelectedCardItem.HasValue;
    }
}
