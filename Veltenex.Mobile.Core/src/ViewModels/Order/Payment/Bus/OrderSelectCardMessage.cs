/*
 * Bus message from the card-selection page that tells the card payment page either to switch to
 * manual card entry or to show the stored card with the given id.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Order.Payment.Bus;

public class OrderSelectCardMessage : TinyMessageBase
{
    public OrderSelectCardMessage(object sender)
        : base(sender)
    {
        AddNewCard = true;
    }

    public OrderSelectCardMessage(object sender, Guid selectedCard)
        : base(sender)
    {
        SelectedCardId = selectedCard;
        AddNewCard = false;
    }
    public Guid SelectedCardId { get; }

    public bool AddNewCard { get; }
}
