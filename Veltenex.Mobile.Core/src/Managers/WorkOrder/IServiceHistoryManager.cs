/*
 * Keeps service history per client: initialize, start loading for several client ids, check for
 * records, read a client's cache, load the next page and reset.
 */
namespace Veltenex.Mobile.Core.Managers.WorkOrder;

public interface IServiceHistoryManager
{
    Task InitAsync();
    void StartLoadHistoryData(Guid[] clientIds);
    bool HasRecordsForClient(Guid clientId);
    Task<ServiceHistoryRecordsCache> GetCacheForClientAsync(Guid clientId);
    Task LoadNextPageOfHistoryDataAsync(Guid clientId);
    Task ResetAsync();
}
