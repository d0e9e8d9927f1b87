/*
 * The source's event holds a delegate to this object's OnSourceEvent, while the real handler is
 * kept as its method plus a weak reference to its target and is called by reflection. When an
 * event arrives after that target is gone, the subscription removes itself; Dispose also removes
 * it, but only if the source is still alive.
 */
using System.Reflection;
using System.Windows;

namespace Mobile.Core.Mvvm.Common.WeakSubscription;

// Subscribes to a named event; the source keeps only this object alive, not the handler's owner.
public class WeakEventSubscription<TSource, TEventArgs> : IWeakEventListener, IDisposable
    where TSource : class
{
    private readonly WeakReference<TSource> sourceReference;
    private readonly MethodInfo handlerMethod;
    private readonly EventInfo eventInfo;
    private readonly Delegate ownHandler;
    private bool subscribed;

    public WeakEventSubscription(TSource source, string eventName, EventHandler<TEventArgs> handler)
    {
        sourceReference = new WeakReference<TSource>(source);
        // A static handler has no target, so it is always delivered.
        InstanceReference = handler.Target == null ? null : new WeakReference(handler.Target);
        handlerMethod = handler.Method;
        // The event is looked up on the declared type first and then on the runtime type; if
        // neither has it, an ArgumentException is thrown.
        eventInfo = typeof(TSource).GetEvent(eventName) ?? source.GetType().GetEvent(eventName)
            ?? throw new ArgumentException($"{source.GetType().Name} has no event {eventName}", nameof(eventName));
        // The event's handler type must accept (object, TEventArgs), or CreateDelegate throws.
        ownHandler = Delegate.CreateDelegate(eventInfo.EventHandlerType!, this,
            GetType().GetMethod(nameof(OnSourceEvent), BindingFlags.NonPublic | BindingFlags.Instance)!);
        eventInfo.AddEventHandler(source, ownHandler);
        subscribed = true;
    }

    public WeakReference InstanceReference { get; }

    public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) => Deliver(sender, e);

    // False once the handler's owner has been collected.
    private bool Deliver(object sender, object e)
    {
        var target = InstanceReference?.Target;
        if (InstanceReference != null && target == null)
        {
            return false;
        }

        // DoNotWrapExceptions lets the handler's own exception reach the code raising the event
        // instead of a TargetInvocationException.
        handlerMethod.Invoke(target, BindingFlags.DoNotWrapExceptions, null, [sender, e], null);
        return true;
    }

    private void OnSourceEvent(object sender, TEventArgs e)
    {
        if (!Deliver(sender, e))
        {
            Dispose();
        }
    }

    public void Dispose()
    {
        if (subscribed && sourceReference.TryGetTarget(out var source))
        {
            eventInfo.RemoveEventHandler(source, ownHandler);
        }

        subscribed = false;
    }
}
