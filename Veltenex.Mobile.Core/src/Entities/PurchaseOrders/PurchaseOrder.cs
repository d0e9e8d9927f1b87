/*
 * Holds a purchase order as one locally stored record, with header fields flattened onto the
 * entity and the line items kept as a list. It is built from a PurchaseOrderData response, whose
 * header supplies the inherited Id and whose header and items are copied by SetData. SetData can
 * also be called again on an existing instance to refresh it from a new header and item array. The
 * Details list is stored by SQLiteNetExtensions as text in DetailsBlobbed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLiteNetExtensions.Attributes;

namespace Veltenex.Mobile.Core.Entities.PurchaseOrders
{
    public class PurchaseOrder : VeltenexBusinessEntityBase
    {
        /// <summary>
        /// Leaves every field at its default, for code that needs a public parameterless
        /// constructor.
        /// </summary>
        public PurchaseOrder()
        {
        }

        /// <summary>
        /// data and data.PoHdr must be non-null; Id is set here because SetData does not copy it.
        /// </summary>
        public PurchaseOrder(PurchaseOrderData data)
        {
            var header = data.PoHdr;
            Id = header.Id;
            SetData(data.PoHdr, data.PoDets);
        }

        /// <summary>
        /// Copies the listed header fields and builds a new Details list, though its items are the
        /// same objects as in the array; a null items array makes ToList throw
        /// ArgumentNullException before any field is copied, and Id is left as it was.
        /// </summary>
        public void SetData(PurchaseOrderHeader header, PurchaseOrderItem[] items)
        {
            Details = items.ToList();

            PoNo = header.PoNo;
            PoId = header.PoId;
            VendorId = header.VendorId;
            Company = header.Company;
            Address1 = header.Address1;
            Address2 = header.Address2;
            Address3 = header.Address3;
            City = header.City;
            State = header.State;
            Zip = header.Zip;
            Billcomp = header.Billcomp;
            Billaddr1 = header.Billaddr1;
            Billaddr2 = header.Billaddr2;
            Billaddr3 = header.Billaddr3;
            Billcity = header.Billcity;
            Billstate = header.Billstate;
            Billzip = header.Billzip;
            JobId = header.JobId;
            Phase = header.Phase;
            TermsCd = header.TermsCd;
            DtIn = header.DtIn;
            DtRecv = header.DtRecv;
            DtExpectd = header.DtExpectd;
            ExpiresOn = header.ExpiresOn;
            Request = header.Request;
            Closed = header.Closed;
            Contact = header.Contact;
            Phone1 = header.Phone1;
            Phone2 = header.Phone2;
            Invoiced = header.Invoiced;
            Canceled = header.Canceled;
            Tax = header.Tax;
            Freight = header.Freight;
            SubTotal = header.SubTotal;
            DeptId = header.DeptId;
            Type = header.Type;
            TaxCode = header.TaxCode;
            TaxCode2 = header.TaxCode2;
            TaxCode3 = header.TaxCode3;
            TaxCode4 = header.TaxCode4;
            TaxCode5 = header.TaxCode5;
            TaxSep = header.TaxSep;
            Status = header.Status;
            CarrierId = header.CarrierId;
            DropShip = header.DropShip;
            ShiptoWh = header.ShiptoWh;
            Shiptoacct = header.Shiptoacct;
            Approvedby = header.Approvedby;
            ApproveDt = header.ApproveDt;
            CustInvno = header.CustInvno;
            CustOrdno = header.CustOrdno;
            ReqNo = header.ReqNo;
            GlCode = header.GlCode;
            TxglCode = header.TxglCode;
            FrglCode = header.FrglCode;
            BillVend = header.BillVend;
            VendorLoc = header.VendorLoc;
            Purchtype = header.Purchtype;
            Overridtax = header.Overridtax;
            EnteredBy = header.EnteredBy;
        }

        /// <summary>
        /// PoNo and PoId are kept as strings, separate from the inherited Id.
        /// </summary>
        public string PoNo { get; set; }

        public string PoId { get; set; }

        public string VendorId { get; set; }

        public string Company { get; set; }

        /// <summary>
        /// Address1 to Zip hold one address and the Bill fields below hold a second, billing
        /// address.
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
        /// The dates are non-nullable, so a header that never set one passes DateTime.MinValue.
        /// </summary>
        public DateTime DtIn { get; set; }

        public DateTime DtRecv { get; set; }

        public DateTime DtExpectd { get; set; }

        public DateTime ExpiresOn { get; set; }

        public string Request { get; set; }

        /// <summary>
        /// Closed, Invoiced and Canceled are flag strings, not booleans.
        /// </summary>
        public string Closed { get; set; }

        public string Contact { get; set; }

        public string Phone1 { get; set; }

        public string Phone2 { get; set; }

        public string Invoiced { get; set; }

        public string Canceled { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// Money fields are decimal here, unlike the double totals on OrderHeader.
        /// </summary>
        public decimal Tax { get; set; }

        public decimal Freight { get; set; }

        public decimal SubTotal { get; set; }

        public string DeptId { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Five tax code strings, matching the header's TaxCode through TaxCode5.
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

        public string ShiptoWh { get; set; }

        public string Shiptoacct { get; set; }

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

        public string Overridtax { get; set; }

        public string EnteredBy { get; set; }

        /// <summary>
        /// SQLiteNetExtensions serializes Details into DetailsBlobbed on write and rebuilds it on
        /// read, so the two must stay paired.
        /// </summary>
        [TextBlob(nameof(DetailsBlobbed))]
        public List<PurchaseOrderItem> Details { get; set; }

        /// <summary>
        /// SetData does not touch it; it holds the text form of Details.
        /// </summary>
        public string DetailsBlobbed { get; set; }
    }
}
