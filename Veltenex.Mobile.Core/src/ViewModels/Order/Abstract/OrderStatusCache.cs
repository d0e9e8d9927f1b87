/*
 * Keeps a thread-safe boolean flag per order id. Get returns false for unknown ids, so storing
 * false and storing nothing read the same. TryExchange writes only when the stored value differs
 * from that reading.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;

namespace Veltenex.Mobile.Core.ViewModels.Order.Abstract;

public class OrderStatusCache
{
    private readonly ConcurrentDictionary<Guid, bool> Cache = new ConcurrentDictionary<Guid, bool>();

    public void Put(Guid orderId, bool status)
    {
        Cache[orderId] = status;
    }

    public bool Get(Guid orderId)
    {
        return Cache.TryGetValue(orderId, out bool result) && result;
    }

    public void TryExchange(Guid orderId, bool possibleUpdate) {
        if (Get(orderId) != possibleUpdate) {
            Put(orderId, possibleUpdate);
        }
    }

    public void Clear()
    {
        Cache.Clear();
    }
}
