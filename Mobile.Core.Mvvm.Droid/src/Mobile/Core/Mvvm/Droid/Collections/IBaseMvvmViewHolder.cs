/*
 * Contract for a view holder that owns a binding context, with click and long-click callbacks that
 * take an object and calls to subscribe to and unsubscribe from layout events.
 */
using System;
using Mobile.Core.Mvvm.Common.BindingContext;

namespace Mobile.Core.Mvvm.Droid.Collections
{
    public interface IBaseMvvmViewHolder : IBindingContextOwner
    {
        Action<object> ClickAction { get; set; }
        Action<object> LongClickAction { get; set; }
        void SubscribeForLayoutEvents();
        void UnsubscribeForLayoutEvents();
    }
}
