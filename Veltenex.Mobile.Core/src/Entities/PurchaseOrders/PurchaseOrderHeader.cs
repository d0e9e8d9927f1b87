/*
 * Holds the header fields of a purchase order as received in PurchaseOrderData;
 * PurchaseOrder.SetData copies them onto the stored entity, and the PurchaseOrder constructor
 * takes its Id from here.
 */
using System;

namespace Veltenex.Mobile.Core.Entities.PurchaseOrders
{
    public class PurchaseOrderHeader
    {
        /// <summary>
        /// Guid key; PoNo and PoId are separate string identifiers.
        /// </summary>
        public Guid Id { get; set; }

        public string PoNo { get; set; }

        public string PoId { get; set; }

        public string VendorId { get; set; }

        public string Company { get; set; }

        /// <summary>
        /// First address, Address1 to Zip; the Bill fields form a second, billing address.
        /// </summary>
        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Address3 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public string Billcomp { get; set; }

        public string Billaddr1 { get; set; }

        public string Billaddr2 { get; set; }

        public string Billaddr3 { get; set; }

        public string Billcity { get; set; }

        public string Billstate { get; set; }

        public string Billzip { get; set; }

        public string JobId { get; set; }

        public string Phase { get; set; }

        public string TermsCd { get; set; }

        /// <summary>
        /// Non-nullable dates: an unset one holds DateTime.MinValue.
        /// </summary>
        public DateTime DtIn { get; set; }

        public DateTime DtRecv { get; set; }

        public DateTime DtExpectd { get; set; }

        public DateTime ExpiresOn { get; set; }

        public string Request { get; set; }

        /// <summary>
        /// Closed, Invoiced and Canceled are kept as text flags.
        /// </summary>
        public string Closed { get; set; }

        public string Contact { get; set; }

        public string Phone1 { get; set; }

        public string Phone2 { get; set; }

        public string Invoiced { get; set; }

        public string Canceled { get; set; }

        /// <summary>
        /// decimal keeps base-10 amounts exact, so 0.1 plus 0.2 equals 0.3.
        /// </summary>
        public decimal Amount { get; set; }

        public decimal Tax { get; set; }

        public decimal Freight { get; set; }

        public decimal SubTotal { get; set; }

        public string DeptId { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// TaxCode through TaxCode5 hold up to five tax code strings, with TaxSep after them.
        /// </summary>
        public string TaxCode { get; set; }

        public string TaxCode2 { get; set; }

        public string TaxCode3 { get; set; }

        public string TaxCode4 { get; set; }

        public string TaxCode5 { get; set; }

        public string TaxSep { get; set; }

        public string Status { get; set; }

        public string CarrierId { get; set; }

        public string DropShip { get; set; }

        /// <summary>
        /// ShiptoWh is a string here, while CreatePurchaseOrderHeader takes it as a nullable Guid.
        /// </summary>
        public string ShiptoWh { get; set; }

        public string Shiptoacct { get; set; }

        /// <summary>
        /// Approvedby and ApproveDt record the approval; ApproveDt is non-nullable like the other
        /// dates.
        /// </summary>
        public string Approvedby { get; set; }

        public DateTime ApproveDt { get; set; }

        public string CustInvno { get; set; }

        public string CustOrdno { get; set; }

        public string ReqNo { get; set; }

        public string GlCode { get; set; }

        public string TxglCode { get; set; }

        public string FrglCode { get; set; }

        public string BillVend { get; set; }

        public string VendorLoc { get; set; }

        public string Purchtype { get; set; }

        /// <summary>
        /// Overridtax and EnteredBy are plain strings copied unchanged by SetData.
        /// </summary>
        public string Overridtax { get; set; }

        public string EnteredBy { get; set; }
    }
}
