/*
 * Validates a Spinner and runs the check again on each item-selection event from
 * GetItemSelectedEventObservable. When fireEventOninit is true, the check also runs once during
 * construction.
 */
using System;
using Android.Widget;
using Mobile.Core.Common.Droid.Utility.Extensions;

namespace Mobile.Core.Common.Droid.Extensions
{
    public class ValidatorWrapperSpinner : ValidatorWrapper<Spinner>, IValidatorWrapper<Spinner>
    {

        public ValidatorWrapperSpinner(Spinner spinnerControl, Func<bool> validatorFunc, Action onSuccess, Action onFailure, bool fireEventOninit = true, bool attachValidator = true)

            : base(spinnerControl, spinnerControl.GetItemSelectedEventObservable(), validatorFunc, onSuccess, onFailure, fireEventOninit, attachValidator)
        {

        }


    }
}
