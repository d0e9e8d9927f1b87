/*
 * Validates an ImageView with no event stream, so the check runs only at construction, on an
 * explicit Validate call, or when MergeCartesian revalidates merged wrappers.
 */
using System;
using Android.Widget;

namespace Mobile.Core.Common.Droid.Extensions
{
    public class ValidatorWrapperImageView : ValidatorWrapper<ImageView>, IValidatorWrapper<ImageView>
    {
        public ValidatorWrapperImageView(ImageView imageViewControl, Func<bool> validatorFunc, Action onSuceess, Action onFailure, bool fireEventOnInit = true, bool attachValidator = true) : base(imageViewControl, null, validatorFunc, onSuceess, onFailure, fireEventOnInit, attachValidator)
        {
        }
    }
}
