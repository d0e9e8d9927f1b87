namespace Veltenex.Mobile.Core.Entities;

/// <summary>
/// Item kinds of the item search, in the order the type filter lists them; None means no filter.
/// </summary>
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
