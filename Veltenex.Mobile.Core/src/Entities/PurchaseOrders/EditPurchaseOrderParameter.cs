/*
 * Carries changes to an existing purchase order; only the header Id is required, other header
 * fields may stay null.
 */
using System;

namespace Veltenex.Mobile.Core.Entities.PurchaseOrders
{
    public class EditPurchaseOrderParameter
    {
        public required EditPurchaseOrderHeader PoHdr { get; init; }
        public required PurchaseOrderItemParameter[] PoDets { get; init; }
    }

    public class EditPurchaseOrderHeader
    {
        public required Guid Id { get; init; }
        /// <summary>
        /// Unlike the create header, DeptId and ShiptoWh are strings here.
        /// </summary>
        public string DeptId { get; init; }
        public string ShiptoWh { get; init; }
        public string Status { get; init; }
        public string Request { get; init; }
    }
}
