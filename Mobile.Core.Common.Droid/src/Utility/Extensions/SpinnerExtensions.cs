/*
 * Wraps a Spinner's ItemSelected event as an observable that emits the spinner itself on each
 * selection, attaching the handler on subscribe and removing it on disposal.
 */
using System;
using System.Reactive.Linq;
using Android.Widget;

namespace Mobile.Core.Common.Droid.Utility.Extensions
{
    public static class SpinnerExtensions
    {
        public static IObservable<Spinner> GetItemSelectedEventObservable(this Spinner spinner)
        {
            return Observable.FromEventPattern<AdapterView.ItemSelectedEventArgs>(
                   x => spinner.ItemSelected += x,
                   x => spinner.ItemSelected -= x)
                   .Select(x => spinner);
        }
    }
}
