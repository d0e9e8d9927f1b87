/*
 * Holds one payment as it appears in an order's transaction list. Its values are set once in the
 * constructor and never change, and CheckId carries the check or card number.
 */
using System;
using Veltenex.Mobile.Core.ViewModels.Order.Payment;

namespace Veltenex.Mobile.Core.Managers.Order.Payments;

public class OrderTransactionEntity
{
    public Guid Id { get; }
    public TransactionType TransactionType { get; }
    public DateTime Date { get; }
    public decimal Amount { get; }
    public string CheckId { get; }

    public OrderTransactionEntity(
        Guid id,
        TransactionType transactionType,
        DateTime date,
        decimal amount,
        string checkId)
    {
        Id = id;
        TransactionType = transactionType;
        Date = date;
        Amount = amount;
        CheckId = checkId;
    }
}
