/*
 * Holds the totals, the amount paid so far, the remaining balance and the transaction list worked
 * out for one order.
 */
namespace Veltenex.Mobile.Core.Managers.Order.Payments;

public class OrderPaymentStateEntity
{
    public decimal ServiceSubTotal { get; set; }
    public decimal Tax { get; set; }
    public decimal TotalAmount { get; set; }
    public decimal PaidToDate { get; set; }
    public decimal BalanceDue { get; set; }
    public OrderTransactionEntity[] Transactions { get; set; }
}
