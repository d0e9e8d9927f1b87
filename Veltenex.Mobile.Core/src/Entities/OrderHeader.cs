/*
 * Holds the header of a work order: customer company and address, status, work type, department,
 * request text, money totals, tax settings, terms and its job.
 */
namespace Veltenex.Mobile.Core.Entities;

public class OrderHeader
{
    public Guid Id { get; set; }
    public string OrderNo { get; set; }
    public string Type { get; set; }
    public string Company { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string Address3 { get; set; }
    public string Phone1 { get; set; }
    public string Phone2 { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }
    public string Status { get; set; }
    public Guid StatusId { get; set; }
    public string WorkType { get; set; }
    public string WorkTypeDesc { get; set; }
    public string DeptId { get; set; }
    public string DeptDesc { get; set; }
    public string Contact { get; set; }
    /// <summary>
    /// Starts at DateTime.MinValue so an unset value can be told apart from a real date.
    /// </summary>
    public DateTime DatetimeIn { get; set; } = DateTime.MinValue;
    public string Request { get; set; }
    /// <summary>
    /// Money totals here are doubles.
    /// </summary>
    public double Amount { get; set; }
    public double Tax { get; set; }
    public double Freight { get; set; }
    public double SubTotal { get; set; }
    /// <summary>
    /// The tax percentages and Taxable are nullable, so null means no value was given rather than
    /// zero or false.
    /// </summary>
    public double? TaxCodePercent { get; set; }
    public double? TaxCode2Percent { get; set; }
    public double? TaxCode3Percent { get; set; }
    public double? TaxCode4Percent { get; set; }
    public bool? Taxable { get; set; }
    public Guid TermsId { get; set; }
    public Job Job { get; set; }
    public string RefOrder { get; set; }
}
