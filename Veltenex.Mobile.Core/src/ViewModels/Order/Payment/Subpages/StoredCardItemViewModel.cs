/*
 * Holds one stored card for display, both as a row in the card list and as the single card shown
 * on the card payment page. HasValue tells whether a card is loaded, and UpdateFrom copies a
 * stored card's fields together with the selection flag.
 */
using System.Runtime.CompilerServices;
using Veltenex.Mobile.Core.Entities.MobileModels;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;

public class StoredCardItemViewModel : SMFeedItemViewModel
{
    public StoredCardItemViewModel()
    {
        Reset();
    }

    public StoredCardItemViewModel(StoredCard card, bool isSelected)
    {
        UpdateFrom(card, isSelected);
    }

    public void Reset()
    {
        // Only HasValue is cleared; Id, name, number and type keep their previous values.
        HasValue = false;
    }

    public void UpdateFrom(StoredCard card)
    {
        // The selection flag follows the card's preferred flag.
        UpdateFrom(card, card.IsPreferred);
    }

    public void UpdateFrom(StoredCard card, bool selected)
    {
        HasValue = true;
        Id = card.Id;
        CardholderName = card.Name;
        // Twelve dots followed by the mask; for example, mask 1234 shows as ••••••••••••1234.
        Number = CcMaskDots + card.СcMask;
        Type = ParseCardType(card.NetworkDesc);
        IsSelected = selected;
    }

    private const string CcMaskDots = "••••••••••••";

    private Guid id;
    private CreditCardType type;
    private string cardholderName;
    private string number;
    private bool isSelected;
    private bool hasValue;

    public Guid Id
    {
        get => id;
        private set => SetProperty(ref id, value);
    }

    public CreditCardType Type
    {
        get => type;
        private set => SetProperty(ref type, value);
    }

    public string CardholderName
    {
        get => cardholderName;
        private set => SetProperty(ref cardholderName, value);
    }

    public string Number
    {
        get => number;
        private set => SetProperty(ref number, value);
    }

    public bool IsSelected
    {
        get => isSelected;
        private set => SetProperty(ref isSelected, value);
    }

    public bool HasValue
    {
        get => hasValue;
        private set => SetProperty(ref hasValue, value);
    }
    
    private static CreditCardType ParseCardType(string type)
    {
        // Lowercased before matching, so Visa and VISA both map to Visa; any other text, such as
        // Amex, gives Unknown.
        type = type.ToLower();
        return type switch
        {
            "visa" => CreditCardType.Visa,
            "mastercard" => CreditCardType.MC,
            "americanexpress" => CreditCardType.Amex,
            "discover" => CreditCardType.Discover,
            _ => CreditCardType.Unknown
        };
    }
}
