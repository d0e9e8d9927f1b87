/*
 * One-way binding converter from a card type to the drawable resource id of its brand icon;
 * converting back throws.
 */
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using Veltenex.Mobile.Core.Entities.MobileModels;
using System;

namespace Veltenex.Mobile.Droid.Converters;

public class CreditCardTypeToDrawableIdConverter : BaseBindingConverter<CreditCardType, int>
{
    public override int Convert(CreditCardType value, object parameter)
    {
        // Other and any enum value not listed here get the same generic card icon, so Convert
        // never throws.
        var drawableId = value switch
        {
            CreditCardType.MasterCard => Resource.Drawable.ic_mastercard,
            CreditCardType.Visa => Resource.Drawable.ic_visa,
            CreditCardType.AmericanExpress => Resource.Drawable.ic_amex,
            CreditCardType.Undefined => Resource.Drawable.ic_question_card,
            CreditCardType.Other => Resource.Drawable.ic_other_card,
            _ => Resource.Drawable.ic_other_card
        };

        return drawableId;
    }

    public override CreditCardType ConvertBack(int value, object parameter)
    {
        throw new NotImplementedException();
    }
}
