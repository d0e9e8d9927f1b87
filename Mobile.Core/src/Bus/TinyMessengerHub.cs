/*
 * An in-process publish/subscribe hub and its helpers. Subscribe wraps an action and filter in a
 * Subscription, stores it with its delivery proxy, and returns a token. Publish snapshots the
 * matching subscriptions under a lock, then hands each to its proxy; the default proxy just calls
 * Deliver on the same thread. Disposing a token reaches the hub through a weak reference. It then
 * calls the generic Unsubscribe for the token's message type by reflection, which removes the
 * subscription holding that token.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Mobile.Core.Bus
{
    /// <summary>
    /// Identity of one subscription: the hub compares tokens by reference, so a token matches only
    /// the subscription created with it.
    /// </summary>
    public sealed class TinyMessageSubscriptionToken : IDisposable
    {
        private readonly WeakReference _Hub;
        private readonly Type _MessageType;

        public TinyMessageSubscriptionToken(ITinyMessengerHub hub, Type messageType)
        {
            if (hub == null)
                throw new ArgumentNullException("hub");
            // Rejects any type that does not implement ITinyMessage, since Dispose later closes
            // the generic Unsubscribe over this type.
            if (typeof(ITinyMessage).GetTypeInfo().IsAssignableFrom(messageType.GetTypeInfo()) == false)
                throw new ArgumentOutOfRangeException("messageType");

            // Weak, so an outstanding token does not keep a discarded hub alive; once the hub is
            // collected, Dispose only suppresses finalization.
            _Hub = new WeakReference(hub);
            _MessageType = messageType;
        }

        /// <summary>
        /// Disposing twice calls Unsubscribe again, which then finds nothing to remove.
        /// </summary>
        public void Dispose()
        {
            if (_Hub.IsAlive)
            {
                var hub = _Hub.Target as ITinyMessengerHub;

                if (hub != null)
                {
                    // The message type is known only at run time, so the one-parameter
                    // Unsubscribe<T>(token) on ITinyMessengerHub is found, closed over that type
                    // and invoked on the hub.
                    typeof(ITinyMessengerHub)
                        .GetTypeInfo()
                        .GetDeclaredMethods("Unsubscribe")
                        .First(m =>
                        {
                            var parameters = m.GetParameters();
                            return parameters.Count() == 1
                                       && parameters.First().ParameterType == typeof(TinyMessageSubscriptionToken);
                        })
                        .MakeGenericMethod(_MessageType)
                        .Invoke(hub, new object[] { this });
                }

            }

            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Stateless proxy that delivers on the publishing thread; the static constructor creates the
    /// single shared instance and the private constructor prevents any other.
    /// </summary>
    public sealed class DefaultTinyMessageProxy : ITinyMessageProxy
    {
        private static readonly DefaultTinyMessageProxy _Instance;

        static DefaultTinyMessageProxy()
        {
            _Instance = new DefaultTinyMessageProxy();
        }

        public static DefaultTinyMessageProxy Instance 
        { 
            get { return _Instance; } 
        }

        private DefaultTinyMessageProxy()
        {
        }

        public void Deliver(ITinyMessage message, ITinyMessageSubscription subscription)
        {
            subscription.Deliver(message);
        }
    }

    public class TinyMessengerSubscriptionException : Exception
    {
        /// <summary>
        /// For example type LocationChangedEvent with reason x formats as "Unable to add
        /// subscription for Mobile.Core.Bus.LocationChangedEvent : x".
        /// </summary>
        private const string ERROR_TEXT = "Unable to add subscription for {0} : {1}";

        public TinyMessengerSubscriptionException(Type messageType, string reason)
            : base(string.Format(ERROR_TEXT, messageType, reason))
        { }

        public TinyMessengerSubscriptionException(Type messageType, string reason, Exception innerException)
            : base(string.Format(ERROR_TEXT, messageType, reason), innerException)
        { }
    }

    /// <summary>
    /// Publish/subscribe hub: a message goes to every live subscription of its type (or a base
    /// type) whose filter accepts it, through that subscription's proxy. Subscriptions hold their
    /// action strongly unless asked not to; a weak one ends when the action's target is collected.
    /// </summary>
    public sealed class TinyMessengerHub : ITinyMessengerHub
    {
        /// <summary>
        /// Each entry pairs a subscription with the proxy chosen when subscribing; every read and
        /// write of the list is under a lock on the list itself.
        /// </summary>
        private readonly List<(ITinyMessageSubscription Subscription, ITinyMessageProxy Proxy)> _Subscriptions = new();

        /// <summary>
        /// These overloads fill in the defaults of an accept-all filter, strong references and the
        /// default proxy, and all end in the four-argument Subscribe.
        /// </summary>
        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, m => true, true, DefaultTinyMessageProxy.Instance);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, m => true, true, proxy);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, m => true, useStrongReferences, DefaultTinyMessageProxy.Instance);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, m => true, useStrongReferences, proxy);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, messageFilter, true, DefaultTinyMessageProxy.Instance);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, messageFilter, true, proxy);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences) where TMessage : class, ITinyMessage
            => Subscribe(deliveryAction, messageFilter, useStrongReferences, DefaultTinyMessageProxy.Instance);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
        {
            if (deliveryAction == null)
                throw new ArgumentNullException(nameof(deliveryAction));
            if (messageFilter == null)
                throw new ArgumentNullException(nameof(messageFilter));
            if (proxy == null)
                throw new ArgumentNullException(nameof(proxy));

            // The token is made first so the subscription can carry it; Unsubscribe later matches
            // on exactly this object.
            var token = new TinyMessageSubscriptionToken(this, typeof(TMessage));
            lock (_Subscriptions)
                _Subscriptions.Add((new Subscription<TMessage>(token, deliveryAction, messageFilter, useStrongReferences), proxy));
            return token;
        }

        public void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken) where TMessage : class, ITinyMessage
        {
            if (subscriptionToken == null)
                throw new ArgumentNullException(nameof(subscriptionToken));

            // Matching is by token reference, so the TMessage argument plays no part in which
            // entries are removed.
            lock (_Subscriptions)
                _Subscriptions.RemoveAll(s => s.Subscription.SubscriptionToken == subscriptionToken);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            List<(ITinyMessageSubscription Subscription, ITinyMessageProxy Proxy)> targets;
            // Selection happens under the lock but delivery after it, so handlers may subscribe or
            // unsubscribe without deadlocking. A subscription removed mid-publish can still
            // receive this message if it was already in the snapshot.
            lock (_Subscriptions)
                targets = _Subscriptions.Where(s => s.Subscription.ShouldAttemptDelivery(message)).ToList();

            // One failing subscriber does not keep the message from the others.
            foreach (var target in targets)
            {
                // Exceptions from a proxy or handler are swallowed here, so the publisher never
                // sees them.
                try
                {
                    target.Proxy.Deliver(message, target.Subscription);
                }
                catch (Exception)
                {
                }
            }
        }

        public void PublishAsync<TMessage>(TMessage message) where TMessage : class, ITinyMessage
            => PublishAsync(message, null);

        /// <summary>
        /// Runs the synchronous Publish on the thread pool, then invokes the callback, if any, with
        /// the finished task; the call returns at once and hands no task back.
        /// </summary>
        public void PublishAsync<TMessage>(TMessage message, AsyncCallback callback) where TMessage : class, ITinyMessage
            => Task.Run(() => Publish(message)).ContinueWith(task => callback?.Invoke(task));

        /// <summary>
        /// Keeps either the delegate itself or, in weak mode, a weak reference to its target plus
        /// its method, so a weak subscription does not keep the subscriber alive.
        /// </summary>
        private sealed class Subscription<TMessage> : ITinyMessageSubscription where TMessage : class, ITinyMessage
        {
            private readonly Action<TMessage> _Action;
            private readonly WeakReference _Target;
            private readonly MethodInfo _Method;
            private readonly Func<TMessage, bool> _Filter;

            public TinyMessageSubscriptionToken SubscriptionToken { get; }

            public Subscription(TinyMessageSubscriptionToken token, Action<TMessage> action, Func<TMessage, bool> filter, bool strong)
            {
                SubscriptionToken = token;
                _Filter = filter;
                // A delegate with no target, such as one for a static method, has nothing to hold
                // weakly, so it is kept whole even in weak mode.
                if (strong || action.Target == null)
                    _Action = action;
                else
                {
                    _Target = new WeakReference(action.Target);
                    _Method = action.Method;
                }
            }

            /// <summary>
            /// In weak mode a fresh delegate is bound to the target on every read, and null comes
            /// back once the target has been collected.
            /// </summary>
            private Action<TMessage> Action
            {
                get
                {
                    if (_Action != null)
                        return _Action;
                    var target = _Target.Target;
                    return target == null ? null : (Action<TMessage>)_Method.CreateDelegate(typeof(Action<TMessage>), target);
                }
            }

            /// <summary>
            /// Matches the subscribed type or any subtype, so a subscriber to TinyMessageBase
            /// receives every message derived from it. Dead weak subscriptions and filtered-out
            /// messages are skipped, but a dead entry stays in the list until it is unsubscribed.
            /// </summary>
            public bool ShouldAttemptDelivery(ITinyMessage message)
                => message is TMessage typed && Action != null && _Filter(typed);

            public void Deliver(ITinyMessage message)
            {
                // Action is read again here, so a target collected since the filter check leads to
                // no call rather than a failure.
                if (message is TMessage typed)
                    Action?.Invoke(typed);
            }
        }
    }
}
