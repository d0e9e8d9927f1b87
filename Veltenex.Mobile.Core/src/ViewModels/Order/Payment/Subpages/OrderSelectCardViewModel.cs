/*
 * Lists an order's stored cards so one can be picked, marking the card the caller passed in as
 * selected. Picking a card, or choosing to add a new one, publishes OrderSelectCardMessage for the
 * card payment page and then navigates back.
 */
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Managers.CreditCards;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Bus;
using Veltenex.Mobile.Core.Extensions;

namespace Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;

public class OrderSelectCardViewModel : SMBaseFeedViewModel<StoredCardItemViewModel>, IPageParameter<OrderSelectCardViewModel.NavParam>
{
    [Inject]
    public ICreditCardsManager CreditCardsManager { get; set; }

    public OrderSelectCardViewModel()
    {
        AddNewCardCommand = new RelayCommand(AddNewCard);
    }

    public NavParam Param { get; set; }

    public IRelayCommand AddNewCardCommand { get; }

    public string Title => AppStrings.SavedCards;
    
    public string AddNewCardTitle => AppStrings.AddNewCard;

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        var cards = await CreditCardsManager.GetOrderStoredCards(Param.OrderId);
        // Only the card whose id equals Param.SelectedCardId is marked selected; the preferred
        // flag is not used here.
        var viewModels = cards.Select(card => new StoredCardItemViewModel(card, card.Id == Param.SelectedCardId));
        ItemsCollection.ReplaceWith(viewModels);
    }
    
    private void AddNewCard()
    {
        // Published before leaving, so the card payment page switches to manual entry.
        BusManager.Publish(new OrderSelectCardMessage(this));
        GoBack();
    }
    
    protected override async Task OnItemSelectedAsync(StoredCardItemViewModel item)
    {
        await base.OnItemSelectedAsync(item);
        // Sends only the picked card's id; the receiving page looks the card up again in the
        // stored card list.
        BusManager.Publish(new OrderSelectCardMessage(this, item.Id));
        GoBack();
    }

    /// <summary>
    /// Carries the order whose cards are listed and the id of the card to mark as selected.
    /// </summary>
    public class NavParam
    {
        public NavParam(Guid orderId, Guid selectedCardId)
        {
            SelectedCardId = selectedCardId;
            OrderId = orderId;
        }

        public Guid SelectedCardId { get; }

        public Guid OrderId { get; }
    }
}
