// Item kinds of the item search, in the order the type filter lists them; None means no filter.
namespace Veltenex.Mobile.Core.Entities;

public enum SearchItemType
{
    None,
    StockItem,
    NonStock,
    Labor,
    FlatRate,
    Template,
    Service
}
