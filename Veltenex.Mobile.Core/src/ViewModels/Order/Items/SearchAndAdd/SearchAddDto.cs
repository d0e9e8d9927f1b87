/*
 * Immutable bundle of order id, chosen search result and quote flag that the search screen passes
 * as the navigation parameter to the add screens.
 */
using System;
using Veltenex.Mobile.Core.Managers.Items;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;

public class SearchAddDto
{
    public Guid OrderId { get; }
    public SearchItemDTO SearchItem { get; }
    public bool IsQuote { get; }

    public SearchAddDto(Guid orderId, SearchItemDTO searchItem, bool isQuote)
    {
        OrderId = orderId;
        SearchItem = searchItem;
        IsQuote = isQuote;
    }
}
