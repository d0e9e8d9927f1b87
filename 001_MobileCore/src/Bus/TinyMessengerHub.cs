using System;
using System.Linq;
using System.Reflection;

namespace Mobile.Core.Bus
{
    /// <summary>
    /// Returned by Subscribe. Disposing it removes that subscription from the hub.
    /// </summary>
    public sealed class TinyMessageSubscriptionToken : IDisposable
    {
        /// <summary>
        /// Weak, so an outstanding token does not keep the hub alive.
        /// </summary>
        private readonly WeakReference _Hub;
        private readonly Type _MessageType;

        public TinyMessageSubscriptionToken(ITinyMessengerHub hub, Type messageType)
        {
            if (hub == null)
                throw new ArgumentNullException("hub");
            // Only ITinyMessage types are accepted. Any other type throws here rather than at
            // Dispose.
            if (typeof(ITinyMessage).GetTypeInfo().IsAssignableFrom(messageType.GetTypeInfo()) == false)
                throw new ArgumentOutOfRangeException("messageType");

            _Hub = new WeakReference(hub);
            _MessageType = messageType;
        }

        public void Dispose()
        {
            // If the hub has been collected there is nothing to remove, and Dispose only returns.
            if (_Hub.IsAlive)
            {
                var hub = _Hub.Target as ITinyMessengerHub;

                if (hub != null)
                {
                    // Unsubscribe is generic in the message type, so the one-parameter overload is
                    // found by reflection and closed over _MessageType at run time. First throws
                    // if no such overload exists.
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
    /// Delivers straight to the subscription on the publishing thread, with no marshalling. One
    /// shared instance is used everywhere.
    /// </summary>
    public sealed class DefaultTinyMessageProxy : ITinyMessageProxy
    {
        private static readonly DefaultTinyMessageProxy _Instance;

        /// <summary>
        /// The static constructor runs once, so only a single instance is ever created.
        /// </summary>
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
        /// Example: for OAuthEvent this reads "Unable to add subscription for
        /// Mobile.Core.Bus.OAuthEvent : " followed by the reason.
        /// </summary>
        private const string ERROR_TEXT = "Unable to add subscription for {0} : {1}";

        public TinyMessengerSubscriptionException(Type messageType, string reason)
            : base(string.Format(ERROR_TEXT, messageType, reason))
        { }

        public TinyMessengerSubscriptionException(Type messageType, string reason, Exception innerException)
            : base(string.Format(ERROR_TEXT, messageType, reason), innerException)
        { }
    }
}
