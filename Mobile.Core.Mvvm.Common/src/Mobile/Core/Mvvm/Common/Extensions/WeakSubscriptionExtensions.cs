/*
 * Lets any source start a weak subscription to one of its events by name; disposing the result
 * unsubscribes.
 */
using Mobile.Core.Mvvm.Common.WeakSubscription;

namespace Mobile.Core.Mvvm.Common.Extensions;

public static class WeakSubscriptionExtensions
{
    public static WeakEventSubscription<TSource, TEventArgs> WeakSubscribe<TSource, TEventArgs>(
        this TSource source, string eventName, EventHandler<TEventArgs> handler)
        where TSource : class
    {
        return new WeakEventSubscription<TSource, TEventArgs>(source, eventName, handler);
    }
}
