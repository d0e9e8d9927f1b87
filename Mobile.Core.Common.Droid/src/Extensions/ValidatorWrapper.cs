/*
 * Runs a boolean check for a view and calls OnSuccess or OnFailure depending on its result, and
 * runs it again whenever the given observable emits. The constructor stores every part, then can
 * subscribe to the observable and can validate once straight away. Static helpers combine several
 * wrappers into one subscription that revalidates them all, one merged event stream, or one
 * combined predicate. Subscriptions made by AttachValidator are kept so that Dispose can release
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.Views;

namespace Mobile.Core.Common.Droid.Extensions
{
    public class ValidatorWrapper<T> : IDisposable , IValidatorWrapper<T> where T : View

    {
        /// <summary>
        /// Holds only subscriptions made by AttachValidator; the subscription from MergeCartesian
        /// goes back to its caller.
        /// </summary>
        List<IDisposable> Disposables = new List<IDisposable>();

        public T Control { get; set; }

        public Func<bool> ValidatorFunc { get; set; }

        public Action OnSuccess { get; set;  }

        public Action OnFailure {  get; set; }

        public IObservable<object> ObservableEvent { get; }

        public ValidatorWrapper(T control , IObservable<object> observableEvent, Func<bool> validatorFunc, Action onSuccess, Action onFailure, bool fireEventOnInit = true, bool attachValidator = true)
        {
            Control = control;
            ObservableEvent = observableEvent;
            ValidatorFunc = validatorFunc;
            OnSuccess = onSuccess;
            OnFailure = onFailure;

            // Without an observable nothing is subscribed, so the check runs only through explicit
            // Validate calls.
            if (observableEvent != null && attachValidator)
                AttachValidator();

            // This runs after subscribing, so callbacks show the control's current state from the
            // start.
            if (fireEventOnInit)
                Validate();
        }

        public void Validate()
        {
            // A missing predicate counts as valid, so OnSuccess runs.
            var resultValidation = ValidatorFunc?.Invoke() ?? true;

            if (resultValidation)
            {
                OnSuccess?.Invoke();
            }
            else
            {
                OnFailure?.Invoke();
            }
        }

        public static IDisposable MergeCartesian(params ValidatorWrapper<T>[] wrappers)
        {
            // Wrappers without an observable cannot trigger this, yet are still revalidated; when
            // any one of three streams emits, all three wrappers validate.
            var result = Observable.Merge(wrappers.Where(w => w.ObservableEvent != null).Select(x => x.ObservableEvent))
                                   .Subscribe((_) =>
                                   {
                                       wrappers.ForEach((w) => w.Validate());
                                   });

            return result;
        }

        public static IObservable<object> MergeObservables(params IValidatorWrapper<T>[] wrappers)
        {
            var result = Observable.Merge(wrappers.Where(w => w.ObservableEvent != null).Select(x => x.ObservableEvent));

            return result;
        }

        /// <summary>
        /// Each predicate runs because Invoke comes before &amp;&amp;, so nothing short-circuits:
        /// results true, false, true give false, and no wrappers gives true. Every wrapper needs a
        /// ValidatorFunc here.
        /// </summary>
        public static Func<bool> MergeValidation(params IValidatorWrapper<View>[] wrappers) => () => wrappers.Aggregate(true, (aggregater, validation) =>
        {
            return validation.ValidatorFunc.Invoke() && aggregater;
        });

        public void AttachValidator()
        {
            Disposables.Add(ObservableEvent.Subscribe(x =>
            {
                Validate();
            }));
        }

        public void Dispose()
        {
            Disposables.ForEach(x => x.Dispose());
        }
    }
}
