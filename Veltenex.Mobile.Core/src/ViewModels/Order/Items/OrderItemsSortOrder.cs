/*
 * Sort keys for order items, with Default last at value 5.
 */
namespace Veltenex.Mobile.Core.ViewModels.Order.Items
{
    //Keep this order
    public enum OrderItemsSortOrder
    {
        ItemNumber, 
        Description,
        Quantity,
        Price,
        ExtendedPrice,
        Default
    }
}
