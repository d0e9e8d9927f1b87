/*
 * Returns true for AppPayment, CheckPayment and RefundPayment and false for every other
 * transaction type.
 */
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using Veltenex.Mobile.Core.ViewModels.Order.Payment;
using System;

namespace Veltenex.Mobile.Droid.Converters
{
    public class TransactionTypeToVisibilityBoolConverter : BaseBindingConverter<TransactionType, bool>
    {
        public override bool Convert(TransactionType value, object parameter)
        {
            // Unlisted values, including new enum members, fall to the discard and get false, so a
            // type that should show must be added to the first group.
            return value switch
            {
                TransactionType.AppPayment or
                TransactionType.CheckPayment or
                TransactionType.RefundPayment => true,
                TransactionType.AdjustmentPayment or
                TransactionType.Charge or
                TransactionType.VoidedPayment => false,
                _ => false
            };
        }

        public override TransactionType ConvertBack(bool value, object parameter)
        {
            // Converting back throws NotImplementedException.
            throw new NotImplementedException();
        }
    }
}
