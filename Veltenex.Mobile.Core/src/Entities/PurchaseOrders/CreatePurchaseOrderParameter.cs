/*
 * Bundles the header and line items needed to create a purchase order; required init members must
 * be set in the object initializer and cannot change afterwards.
 */
using System;

namespace Veltenex.Mobile.Core.Entities.PurchaseOrders
{
    public class CreatePurchaseOrderParameter
    {
        public required CreatePurchaseOrderHeader PoHdr { get; init; }
        public required PurchaseOrderItemParameter[] PoDets { get; init; }
    }

    public class CreatePurchaseOrderHeader
    {
        public required Guid Id { get; init; }
        public required Guid VendorId { get; init; }
        /// <summary>
        /// Required but nullable: a caller must assign it, though null is allowed.
        /// </summary>
        public required Guid? ShiptoWh { get; init; }
        public required string Status { get; init; }
        public required DateTime DtIn { get; init; }
        public required Guid DeptId { get; init; }
        public string Request { get; init; }
    }

    public class PurchaseOrderItemParameter
    {
        public required Guid Id { get; init; }
        public required decimal QtyOrd { get; init; }
        public required Guid ItemGuid { get; init; }
        public required DateTime DateChng { get; init; }
        public required decimal Cost { get; init; }
        public required decimal Extended { get; init; }
        /// <summary>
        /// Optional links from a line to a job or work order line; they stay null if not set.
        /// </summary>
        public Guid? JobGuid { get; init; }
        public Guid? OrderId { get; init; }
        public Guid? OrderDetId { get; init; }
    }
}
