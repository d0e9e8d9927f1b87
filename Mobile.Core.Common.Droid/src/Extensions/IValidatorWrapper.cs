/*
 * Defines a validator tied to a view of type T: a predicate, success and failure callbacks, and an
 * event stream that triggers Validate.
 */
using System;
using Android.Views;

namespace Mobile.Core.Common.Droid.Extensions
{
    public interface IValidatorWrapper<out T> where T : View
    {
        Func<bool> ValidatorFunc { get; set; }

        Action OnSuccess { get; set; }

        Action OnFailure { get; set; }

        IObservable<object> ObservableEvent { get;  }

        void AttachValidator();

        void Validate();

    }
}
