/*
 * Caches an item's per-warehouse inventory list as one stored record.
 */
using SQLiteNetExtensions.Attributes;
using System;
using Newtonsoft.Json;

namespace Veltenex.Mobile.Core.Entities.Response.Warehouse
{
    public class WarehouseInventoryModel : VeltenexBusinessEntityBase
    {
        /// <summary>
        /// Empty instance, with Id and Created left at defaults.
        /// </summary>
        public WarehouseInventoryModel()
        {
        }

        /// <summary>
        /// Gives each instance a fresh Guid and stamps Created with the current UTC time.
        /// </summary>
        public WarehouseInventoryModel(string itemNo, WarehouseInventory[] warehouseInventoryList)
        {
            Id = Guid.NewGuid();
            ItemNo = itemNo;
            WarehouseInventoryList = warehouseInventoryList;
            Created = DateTime.UtcNow;
        }

        public string ItemNo { get; set; }

        /// <summary>
        /// SQLiteNetExtensions keeps this array as text in WarehouseInventoryListBlobbed.
        /// </summary>
        [TextBlob(nameof(WarehouseInventoryListBlobbed))]
        public WarehouseInventory[] WarehouseInventoryList { get; set; }

        public string WarehouseInventoryListBlobbed { get; set; }

        public DateTime Created { get; set; }
    }
}
