/*
 * Describes one line of a purchase order: item, quantities, cost, job and work order links, tax
 * codes, warehouse and change date.
 */
namespace Veltenex.Mobile.Core.Entities.PurchaseOrders
{
    using global::System;

    /// <summary>
    /// The global::System import is needed because the enclosing Entities namespace has a class
    /// named System that would otherwise shadow it.
    /// </summary>
    public class PurchaseOrderItem
    {
        public Guid Id { get; set; }

        public string ItemNo { get; set; }

        public Guid ItemGuid { get; set; }

        public string VitemNo { get; set; }

        public string Desc { get; set; }

        /// <summary>
        /// QtyOrd, QtyPick and QtyRecv are decimal, so fractional quantities such as 2.5 are kept.
        /// </summary>
        public decimal QtyOrd { get; set; }

        public decimal QtyPick { get; set; }

        public decimal QtyRecv { get; set; }

        public decimal Cost { get; set; }

        public decimal Extended { get; set; }

        public string JobId { get; set; }

        public Guid? JobGuid { get; set; }

        public string Phase { get; set; }

        public string GlCode { get; set; }

        public string TaxCode { get; set; }

        public string TaxCode2 { get; set; }

        public string TaxCode3 { get; set; }

        public string TaxCode4 { get; set; }

        public string TaxCode5 { get; set; }

        public string WarId { get; set; }

        public string Type { get; set; }

        public string WhId { get; set; }

        public string Uom { get; set; }

        public string SeqNo { get; set; }

        public string OrderNo { get; set; }

        /// <summary>
        /// OrderId and OrderDetId tie the line to a work order and its detail; null when none.
        /// </summary>
        public Guid? OrderId { get; set; }

        public DateTime? ScheduleDate { get; set; }

        public string PoId { get; set; }

        public Guid? OrderDetId { get; set; }

        public string ConvCode { get; set; }

        public string Usetax { get; set; }

        public string Consign { get; set; }

        public string Purchtype { get; set; }

        public string PrintFlag { get; set; }

        public DateTime DateChng { get; set; }
    }
}
