/*
 * A navigation parameter that tells the warehouse inventory screen which item to show and which
 * warehouse is selected.
 */
using Newtonsoft.Json;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.Details
{
    public class OrderWarehousesInventoryParameter
    {
        public string WhId { get; set; }
        public string ItemNo { get; set; }

        /// <summary>
        /// Used by JSON deserialization, which then fills the settable properties.
        /// </summary>
        [JsonConstructor]
        public OrderWarehousesInventoryParameter()
        {
        }

        public OrderWarehousesInventoryParameter(string whId, string itemNo)
        {
            WhId = whId;
            ItemNo = itemNo;
        }
    }
}
