/*
 * Holds one line of a work order, such as labor, stock or service, with quantity, pricing, tax
 * percentages, timing and purchase order links; the Is methods classify it by its Type text.
 */
namespace Veltenex.Mobile.Core.Entities;

public class Detail
{
    public Guid Id { get; set; }
    public string ItemNo { get; set; }
    public Guid? ItemGuid { get; set; }
    public string Desc { get; set; }
    /// <summary>
    /// QtyOrd is a double while Price and Extended are decimal.
    /// </summary>
    public double QtyOrd { get; set; }
    public decimal Price { get; set; }
    public decimal Extended { get; set; }
    public string WhId { get; set; }
    public string SystemNo { get; set; }
    public Guid? SystemId { get; set; }
    public Guid? JobGuid { get; set; }
    public string ParentId { get; set; }
    public string GroupId { get; set; }
    public double? TaxCodePercent { get; set; }
    public double? TaxCode2Percent { get; set; }
    public double? TaxCode3Percent { get; set; }
    public double? TaxCode4Percent { get; set; }
    public bool? Taxable { get; set; }
    public string EmpId { get; set; }
    public string Type { get; set; }
    public DateTime? StartDateTime { get; set; }
    public DateTime? StopDateTime { get; set; }
    public double TotalTime { get; set; }
    public double BillableDuration { get; set; }
    public string PoNo { get; set; }
    public Guid? PoHdrGuid { get; set; }

    /// <summary>
    /// Each Is check is an exact, case-sensitive match on Type, so 'labor' or a null Type makes all
    /// four return false.
    /// </summary>
    public bool IsLabor()
    {
        return Type == "Labor";
    }

    public bool IsStock()
    {
        return Type == "Stock Item";
    }

    public bool IsNonStock()
    {
        return Type == "Non-stock";
    }

    public bool IsService()
    {
        return Type == "Service";
    }
}
