using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using Veltenex.Mobile.Core.ViewModels.Order;
using System;

namespace Veltenex.Mobile.Droid.Converters
{
    /// <summary>
    /// Maps each order action type to a drawable resource id for binding. Conversion runs one way
    /// only.
    /// </summary>
    public class OrderActionTypeToDrawableIdConverter : BaseBindingConverter<OrderActionType, int>
    {
        public override int Convert(OrderActionType value, object parameter)
        {
            // Unlisted action types yield -1, so the bound view must accept -1 as "no icon".
            return value switch
            {
                OrderActionType.Email => 2131231014,
                OrderActionType.Phone => 2131231034,
                OrderActionType.SignInit => 2131231065,
                OrderActionType.Directions => 2131230983,
                OrderActionType.Invoice => 2131231061,
                OrderActionType.Status => 2131231036,
                OrderActionType.DigitalSign => 2131231006,
                _ => -1,
            };
        }

        /// <summary>
        /// Binding must stay one-way; converting back always throws.
        /// </summary>
        public override OrderActionType ConvertBack(int value, object parameter)
        {
            throw new NotImplementedException();
        }
    }
}
