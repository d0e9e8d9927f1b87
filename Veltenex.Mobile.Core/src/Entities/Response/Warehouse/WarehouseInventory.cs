/*
 * Stock levels of one item in one warehouse: quantity on hand and quantity available.
 */
namespace Veltenex.Mobile.Core.Entities.Response.Warehouse
{
    public class WarehouseInventory
    {
        public string Id { get; set; }
        public string ItemNo { get; set; }
        public string WhId { get; set; }
        public double QtyOnhand { get; set; }
        public double QtyAvailable { get; set; }
    }
}
