/*
 * Maps a TransactionType to the drawable resource ID of its icon, with -1 for any type without
 * one.
 */
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using Veltenex.Mobile.Core.ViewModels.Order.Payment;
using System;

namespace Veltenex.Mobile.Droid.Converters
{
    public class TransactionTypeToDrawableIdConverter : BaseBindingConverter<TransactionType, int>
    {
        public override int Convert(TransactionType value, object parameter)
        {
            // Only AppPayment, CheckPayment and RefundPayment have icons, the same types that
            // TransactionTypeToVisibilityBoolConverter reports as true.
            return value switch
            {
                TransactionType.AppPayment => Resource.Drawable.ic_credit_card,
                TransactionType.CheckPayment => Resource.Drawable.ic_check,
                TransactionType.RefundPayment => Resource.Drawable.ic_dollar_refund,
                _ => -1,
            };
        }

        public override TransactionType ConvertBack(int value, object parameter)
        {
            // Converting back throws NotImplementedException, so bind one way.
            throw new NotImplementedException();
        }
    }
}
