/*
 * Keeps each work order's stored payment cards in an in-memory cache, keyed by order id, for 20
 * minutes. FetchOrderStoredCards finds the order's first client through the work-order manager and
 * loads that client's cards from the server when the order has no entry or its entry has expired.
 * HasStoredCards and GetOrderStoredCards only read the cache, so a caller must fetch first.
 * Entries can be removed for one order or all at once.
 */
using System.Collections.Concurrent;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.MobileModels;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.CreditCards;

public class CreditCardsManager : SMBaseManager, ICreditCardsManager
{
    [Inject]
    public WorkOrderProxy WorkOrderProxy { get; set; }
    
    [Inject]
    public IWorkOrderManager WorkOrderManager { get; set; }

    /// <summary>
    /// Keyed by order, so two orders for the same client each load and hold their own copy.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, CacheData> Cache = new();
    
    public async Task FetchOrderStoredCards(Guid orderId)
    {
        Entities.WorkOrder workOrder = await WorkOrderManager.GetWorkOrderAsync(orderId);
        if (workOrder == null || workOrder.Client.IsEnumerableNullOrEmpty())
        {
            return;
        }
            
        // Only the first client of the order is used.
        Guid clientId = workOrder.Client.First().Id;
        if (Cache.TryGetValue(orderId, out var data))
        {
            // Example: an entry 25 minutes old is reloaded (25 >= 20); one 10 minutes old is kept.
            if (DateTime.UtcNow - data.TimeStamp >= CacheDuration)
            {
                await LoadCards(orderId, clientId);
            }
        }
        else
        {
            await LoadCards(orderId, clientId);
        }
    }
    
    public bool HasStoredCards(Guid orderId)
    {
        // True only while an entry is fresh, even when its card array is empty.
        return Cache.ContainsKey(orderId) && Cache.TryGetValue(orderId, out var cachedData) && DateTime.UtcNow - cachedData.TimeStamp < CacheDuration;
    }

    private async Task LoadCards(Guid orderId, Guid clientId)
    {
        var cardsToUpdate = Array.Empty<StoredCard>();
        try
        {
            cardsToUpdate = await WorkOrderProxy.GetOrderStoredCards(clientId);
        }
        catch (Exception ex)
        {
            // A failed fetch caches nothing, so the next call tries again.
            Logger.Warn($"Error while loading cards data for order {clientId}: {ex.Message}");
            return;
        }

        var newValue = new CacheData(DateTime.UtcNow, cardsToUpdate);
        // When two loads race, the entry with the later timestamp wins, so a load that finishes
        // late cannot replace newer data.
        Cache.AddOrUpdate(orderId, newValue, (guid, data) => newValue.TimeStamp > data.TimeStamp ? newValue : data);
    }
    
    /// <summary>
    /// Never loads. It returns whatever is cached, even an expired entry, and an empty array when
    /// the order is missing, has no client or has no entry.
    /// </summary>
    public async Task<StoredCard[]> GetOrderStoredCards(Guid orderId)
    {
        Entities.WorkOrder workOrder = await WorkOrderManager.GetWorkOrderAsync(orderId);
        if (workOrder == null || workOrder.Client.IsEnumerableNullOrEmpty())
        {
            return Array.Empty<StoredCard>();
        }
        
        if (Cache.TryGetValue(orderId, out var data))
        {
            return data.Cards;
        }

        return Array.Empty<StoredCard>();
    }

    public void ClearStoredCards(Guid orderId)
    {
        // Does nothing if the order has no entry.
        Cache.Remove(orderId, out var _);
    }

    public void ClearStoredCards()
    {
        Cache.Clear();
    }

    private static readonly TimeSpan CacheDuration = TimeSpan.FromMinutes(20);

    private class CacheData
    {
        public CacheData(DateTime timeStamp, StoredCard[] cards)
        {
            TimeStamp = timeStamp;
            Cards = cards;
        }

        public DateTime TimeStamp { get; }
        
        public StoredCard[] Cards { get; }
    }
}
