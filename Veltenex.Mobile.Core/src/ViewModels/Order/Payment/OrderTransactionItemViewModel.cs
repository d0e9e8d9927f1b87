/*
 * Wraps one stored order transaction for the payments list. It turns the transaction's date and
 * amount into display strings and shows a check-number line only for check and scanned-check
 * entries.
 */
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Order.Payments;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.Payment;

public class OrderTransactionItemViewModel : SMFeedItemViewModel
{
    public OrderTransactionItemViewModel(OrderTransactionEntity entity)
    {
        Id = entity.Id;

        Type = entity.TransactionType;
        Date = entity.Date.ToString(Constants.DateTransactionFormat);
        Amount = entity.Amount.GetAmountWithSign();

        bool notAllowsSeeingCheck = entity.TransactionType == TransactionType.Check || entity.TransactionType == TransactionType.ScanCheck;
        // For every other type CheckInfo stays null.
        CheckInfo = notAllowsSeeingCheck ? $"Check #{entity.CheckId}" : null;
    }

    public Guid Id { get; }

    public TransactionType Type { get; }

    public string Date { get; }

    public string Amount { get; }

    public string CheckInfo { get; }

    public string GetDeleteTransactionTitle()
    {
        // Returns null for every type except cash and check, the same types that
        // OrderPaymentDetailViewModel lets the user delete.
        if (Type != TransactionType.Cash && Type != TransactionType.Check)
        {
            return null;
        }

        return $"{Type} • {Amount} {Date}";
    }
}
