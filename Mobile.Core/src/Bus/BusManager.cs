/*
 * Wraps a messenger hub so that every subscription is recorded against an observer object, and one
 * call can later dispose all of that observer's tokens. Publish passes straight to the hub. Each
 * Subscribe overload subscribes on the hub, then files the returned token under the observer in a
 * map that all instances share. UnsubscribeAll is static, so it works on that shared map without a
 * BusManager instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Mobile.Core.Bus
{
    public class BusManager
    {
        /// <summary>
        /// Holds each observer and its tokens strongly until UnsubscribeAll removes the entry; an
        /// observer may own tokens from several hubs.
        /// </summary>
        private static readonly ConcurrentDictionary<object, List<TinyMessageSubscriptionToken>> TokenMap =
            new ConcurrentDictionary<object, List<TinyMessageSubscriptionToken>>();

        private static readonly object locker = new object();
        private ITinyMessengerHub MessengerHub { get; set; }

        public BusManager(ITinyMessengerHub mh) 
            => this.MessengerHub = mh;

        public void Publish<T>(T message) where T : class, ITinyMessage
            => MessengerHub.Publish(message);

        public void Subscribe<T>(object observer, Action<T> action) where T : class, ITinyMessage
        {
            var token = MessengerHub.Subscribe(action);
            RegisterToken(observer, token);
        }

        public void Subscribe<T>(object observer, Action<T> action, ITinyMessageProxy proxy)
            where T : class, ITinyMessage
        {
            var token = MessengerHub.Subscribe(action, proxy);
            RegisterToken(observer, token);
        }

        public void Subscribe<T>(object observer, Action<T> action, Func<T, bool> filter)
            where T : class, ITinyMessage
        {
            var token = MessengerHub.Subscribe(action, filter);
            RegisterToken(observer, token);
        }

        private static void RegisterToken(object observer, TinyMessageSubscriptionToken token)
        {
            // The update lambda mutates a plain List, which ConcurrentDictionary does not guard,
            // so adding and removing are serialized on one lock.
            lock(locker)
            {
                TokenMap.AddOrUpdate(
                    observer,
                    new List<TinyMessageSubscriptionToken> { token },
                    (key, existing) =>
                    {
                        existing.Add(token);
                        return existing;
                    });
            }
        }

        public static void UnsubscribeAll(object observer)
        {
            lock (locker)
            {
                // Disposing a token unsubscribes it from the hub that issued it; an observer with
                // no entry is left alone.
                if (TokenMap.ContainsKey(observer) && TokenMap.TryRemove(observer, out var tokens))
                {
                    foreach (var token in tokens)
                        token?.Dispose();
                }
            }
        }
    }
}
