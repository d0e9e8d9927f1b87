/*
 * Records one payment on an order: amount, check or card number, reference, who added it and when,
 * with IsCC kept as text.
 */
namespace Veltenex.Mobile.Core.Entities;

public class Payment
{
    public Guid Id { get; set; }
    public decimal Amount { get; set; }
    public string ChkCcNo { get; set; }
    public string Reference { get; set; }
    public DateTime DateAdd { get; set; }
    public string AddedBy { get; set; }
    public string PayType { get; set; }
    public string IsCC { get; set; }
}
