/*
 * Maps each OrderActionType to the drawable resource ID of its icon for one-way bindings, giving
 * -1 for any value without a case.
 */
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using Veltenex.Mobile.Core.ViewModels.Order;
using System;

namespace Veltenex.Mobile.Droid.Converters
{
    public class OrderActionTypeToDrawableIdConverter : BaseBindingConverter<OrderActionType, int>
    {
        public override int Convert(OrderActionType value, object parameter)
        {
            // Example: OrderActionType.Phone yields Resource.Drawable.ic_phone, while an enum
            // member with no case here gets -1.
            return value switch
            {
                OrderActionType.Email => Resource.Drawable.ic_email,
                OrderActionType.Phone => Resource.Drawable.ic_phone,
                OrderActionType.SignInit => Resource.Drawable.ic_signature_initials,
                OrderActionType.Directions => Resource.Drawable.ic_directions,
                OrderActionType.Invoice => Resource.Drawable.ic_receipt,
                OrderActionType.Status => Resource.Drawable.ic_pin_status,
                OrderActionType.DigitalSign => Resource.Drawable.ic_draw_signature,
                _ => -1,
            };
        }

        public override OrderActionType ConvertBack(int value, object parameter)
        {
            // Converting an ID back to an action type throws NotImplementedException, so bindings
            // must run only from source to view.
            throw new NotImplementedException();
        }
    }
}
