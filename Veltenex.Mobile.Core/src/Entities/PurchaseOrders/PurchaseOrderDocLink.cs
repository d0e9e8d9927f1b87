/*
 * Links a purchase order Id to a file path on the device.
 */
using System;

namespace Veltenex.Mobile.Core.Entities.PurchaseOrders
{
    public class PurchaseOrderDocLink : VeltenexBusinessEntityBase
    {
        public Guid PoId { get; set; }
        public string LocalFilePath { get; set; }
    }
}
