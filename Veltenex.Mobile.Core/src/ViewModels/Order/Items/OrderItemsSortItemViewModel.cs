/*
 * Pairs a sort menu title with the sort order it applies.
 */
namespace Veltenex.Mobile.Core.ViewModels.Order.Items;

public class OrderItemsSortItemViewModel
{
    public string Title;
    public OrderItemsSortOrder Order;
}
