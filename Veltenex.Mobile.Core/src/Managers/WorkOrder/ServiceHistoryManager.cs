/*
 * Caches each client's paged service history in the local database, loading the first page in the
 * background and later pages on request. InitAsync must run first: it creates the cancellation
 * source and marks clients that already have a cache row as loaded. StartLoadHistoryData starts
 * first-page loads, each tracked per client and tried up to three times, and saves a new cache row
 * under a shared lock. LoadNextPageOfHistoryDataAsync appends the page that begins at the number
 * of cached records. ResetAsync cancels pending work, replaces the token source and deletes every
 * cache row.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Response;
using Veltenex.Mobile.Core.ServerAccess.Proxies;

namespace Veltenex.Mobile.Core.Managers.WorkOrder
{
    public class ServiceHistoryManager : SMBaseManager, IServiceHistoryManager
    {
        /// <summary>
        /// Client ids whose first-page load is running; while an id is here,
        /// TryGetServiceHistoryRecordIdAsync reports no record even if a row exists.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Task> CurrentInitialLoadingTasks = new();
        /// <summary>
        /// Used as a set: a key means a cache row for that client is known to exist. Values are
        /// always true.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, bool> LoadedFirstPages = new();

        /// <summary>
        /// Per-client next-page task, awaited before another next-page load for the same client
        /// starts.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Task> CurrentNextLoadingTasks = new();

        /// <summary>
        /// Methods read Token when they start, so work begun before ResetAsync sees that reset's
        /// cancellation.
        /// </summary>
        private CancellationTokenSource CurrentTokenSource;

        /// <summary>
        /// Serializes cache-row writes with ResetAsync's clear and delete, so a save cannot land
        /// after the rows are deleted.
        /// </summary>
        private readonly AsyncLock Lock = new();

        /// <summary>
        /// One lock for all clients, so next-page requests run one at a time.
        /// </summary>
        private readonly AsyncLock NextPageLock = new();

        [TinyIoC.Inject]
        public ServiceHistoryProxy Proxy { get; set; }

        public async Task InitAsync()
        {
            // Other methods read CurrentTokenSource.Token, so this must run before any of them.
            CurrentTokenSource = new CancellationTokenSource();
            var caches = await DbProxy.AllAsync<ServiceHistoryRecordsCache>();
            foreach (var cache in caches)
            {
                LoadedFirstPages.TryAdd(cache.ClientId, true);
            }
        }

        public void StartLoadHistoryData(Guid[] clientIds)
        {
            var token = CurrentTokenSource.Token;
            try
            {
                // Runs on the thread pool so the caller returns at once; ids already loading or
                // loaded are skipped, so repeated calls with the same ids start no duplicate
                // loads.
                _ = Task.Run(
                    () =>
                    {
                        foreach (var clientId in clientIds.Where(id => !CurrentInitialLoadingTasks.ContainsKey(id))
                                     .Where(id => !LoadedFirstPages.ContainsKey(id)))
                        {
                            var task = LoadFirstPageOfServiceHistory(clientId, token);
                            CurrentInitialLoadingTasks.TryAdd(clientId, task);
                        }
                    },
                    token
                );
            }
            catch (TaskCanceledException)
            {
                // Ignore
            }
        }

        public async Task<OptionalResult<Guid>> TryGetServiceHistoryRecordIdAsync(Guid clientId)
        {
            if (CurrentInitialLoadingTasks.ContainsKey(clientId))
            {
                // Initial loading is being performed.
                return OptionalResult<Guid>.None;
            }

            var cache = await DbProxy.FirstOrDefaultAsync<ServiceHistoryRecordsCache>(r => r.ClientId == clientId);
            // A found row yields its Id; no row yields None.
            return cache?.Id ?? OptionalResult<Guid>.None;
        }

        public bool HasRecordsForClient(Guid clientId)
            => LoadedFirstPages.ContainsKey(clientId);


        public async Task<ServiceHistoryRecordsCache?> GetCacheForClientAsync(Guid clientId)
            => await DbProxy.FirstOrDefaultAsync<ServiceHistoryRecordsCache>(r => r.ClientId == clientId);

        public async Task LoadNextPageOfHistoryDataAsync(Guid clientId)
        {
            // HasRecordsForClient checks only LoadedFirstPages, so this throws until a first page
            // has been saved or InitAsync found a row.
            if (!HasRecordsForClient(clientId))
            {
                throw new InvalidOperationException($"Initial loading should be called for {clientId} first.");
            }

            using (await NextPageLock.LockAsync())
            {
                // An earlier load for this client is awaited so the offset below is taken from the
                // fully saved record count.
                if (CurrentNextLoadingTasks.TryGetValue(clientId, out var task))
                {
                    await task;
                }

                await LoadNextPageOfServiceHistory(clientId);
            }
        }


        private async Task LoadNextPageOfServiceHistory(Guid clientId)
        {
            var token = CurrentTokenSource.Token;

            try
            {
                // If the token is already cancelled, the task never runs and awaiting it throws
                // TaskCanceledException, which is caught below.
                var task = Task.Run(() => LoadAndSaveNextPage(clientId, token), token);

                CurrentNextLoadingTasks.TryAdd(clientId, task);


                await task;
            }
            catch (TaskCanceledException)
            {
                // Ignore
            }
        }


        private async Task LoadAndSaveNextPage(Guid clientId, CancellationToken cancellationToken)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                var savedCache = await GetCacheForClientAsync(clientId);
                if (savedCache == null)
                {
                    throw new InvalidOperationException($"Cannot save next page for null cache. Client id: {clientId}");
                }

                cancellationToken.ThrowIfCancellationRequested();
                // The offset is the number of cached records: with 20 cached, the page starting at
                // 20 is requested, and the next call starts at 20 plus that page's length.
                var offset = savedCache.Records.Count;
                var serviceHistoryRecordPage = await Proxy.LoadServiceHistoryPage(clientId, offset);

                cancellationToken.ThrowIfCancellationRequested();
                // An empty page changes nothing, including TotalCount.
                if (serviceHistoryRecordPage.Records.Length != 0)
                {
                    savedCache.Records.AddRange(serviceHistoryRecordPage.Records);
                    savedCache.TotalCount = serviceHistoryRecordPage.TotalCount;

                    using (await Lock.LockAsync())
                    {
                        // Checked again after taking the lock, because ResetAsync may have run
                        // while this method waited.
                        cancellationToken.ThrowIfCancellationRequested();
                        await DbProxy.SaveWithChildrenAsync(savedCache);
                    }
                }
            }
            catch (TaskCanceledException)
            {
                return;
            }
            catch (OperationCanceledException)
            {
                // Cancelled runs return here without removing their CurrentNextLoadingTasks entry.
                return;
            }
            catch (Exception ex)
            {
                // Other failures are logged and swallowed, so the caller's await completes
                // normally.
                Logger.Warn($"Failed to load next page of service history for {clientId}: {ex.Message}");
            }
            
            CurrentNextLoadingTasks.TryRemove(clientId, out _);
        }


        public async Task ResetAsync()
        {
            // Cancel first so in-flight loads stop; the new source gives later calls a token that
            // is not cancelled.
            CurrentTokenSource.Cancel();
            CurrentTokenSource = new CancellationTokenSource();
            CurrentInitialLoadingTasks.Clear();
            // Taking Lock lets a save that already holds it finish before the rows are deleted.
            using (await Lock.LockAsync())
            {
                LoadedFirstPages.Clear();
                await DbProxy.DeleteAllAsync<ServiceHistoryRecordsCache>();
            }
        }

        private async Task LoadFirstPageOfServiceHistory(Guid clientId, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Retry schedule: counter 3 tries at once, 2 waits 1000 ms and 1 waits 2000 ms; the
            // loop stops at the first success.
            for (var counter = 3; counter > 0; counter--)
            {
                var shouldWait = counter != 3;
                var delay = (3 - counter) * 1000;

                var success = await LoadAndSaveInitialPage(clientId, cancellationToken, shouldWait, delay);
                if (success)
                {
                    break;
                }
            }

            // A cancelled load leaves its entry; ResetAsync has already cleared the dictionary.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // After three failures the entry is removed too, so a later StartLoadHistoryData call
            // can try this client again.
            CurrentInitialLoadingTasks.TryRemove(clientId, out _);
        }

        private async Task<bool> LoadAndSaveInitialPage(Guid clientId, CancellationToken cancellationToken,
            bool shouldWait, int delay)
        {
            try
            {
                if (shouldWait)
                {
                    await Task.Delay(delay, cancellationToken);
                }

                cancellationToken.ThrowIfCancellationRequested();
                var serviceHistoryRecordPage = await Proxy.LoadServiceHistoryPage(clientId, 0);

                cancellationToken.ThrowIfCancellationRequested();
                await TrySaveInitialPage(clientId, serviceHistoryRecordPage, cancellationToken);

                return true;
            }
            catch (TaskCanceledException)
            {
                // Cancellation returns true only to stop the retry loop; no page was saved.
                return true;
            }
            catch (OperationCanceledException)
            {
                return true;
            }
            catch (Exception ex)
            {
                Logger.Warn($"Failed to load first page of service history for {clientId}: {ex.Message}");
            }

            return false;
        }

        private async Task TrySaveInitialPage(Guid clientId, ServiceHistoryRecordPage serviceHistoryRecordPage, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            
            // A quick check without the lock; it is repeated inside the lock because another load
            // may have saved in the meantime.
            if (LoadedFirstPages.ContainsKey(clientId))
            {
                return;
            }

            using (await Lock.LockAsync())
            {
                cancellationToken.ThrowIfCancellationRequested();
                
                if (LoadedFirstPages.ContainsKey(clientId))
                {
                    return;
                }

                var existingCache = await DbProxy.FirstOrDefaultAsync<ServiceHistoryRecordsCache>(r => r.ClientId == clientId);
                // An existing row makes this return without adding the client to LoadedFirstPages.
                if (existingCache != null)
                {
                    Logger.Info($"Initial records page for client {clientId} already exists. Returning");
                    return;
                }

                var cacheToSave = new ServiceHistoryRecordsCache
                {
                    Id = Guid.NewGuid(),
                    ClientId = clientId,
                    TotalCount = serviceHistoryRecordPage.TotalCount,
                    Records = serviceHistoryRecordPage.Records.ToList()
                };

                await DbProxy.SaveWithChildrenAsync(cacheToSave);

                // The client is marked only after the save succeeds; a failed save throws to
                // LoadAndSaveInitialPage, which logs it and retries.
                LoadedFirstPages.TryAdd(clientId, true);
            }
        }
    }
}
