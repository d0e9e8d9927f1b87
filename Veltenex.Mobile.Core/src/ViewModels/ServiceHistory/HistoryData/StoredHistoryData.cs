/*
 * Service history records served from a per-client cache kept by the injected
 * ServiceHistoryManager. Init fills Records and TotalCount from that cache only when nothing is
 * loaded yet. Each page load asks the manager for the next page and then re-reads the whole cache.
 * GetRecordsCounter turns the loaded and total counts into display text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using TinyIoC;

#nullable enable
namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory.HistoryData
{
    public class StoredHistoryData : BaseHistoryData
    {
        [Inject]
        public IServiceHistoryManager ServiceHistoryManager { get; set; }

        public StoredHistoryData(Guid clientId) : base(clientId, null) { }

        public StoredHistoryData(Guid clientId, ServiceHistoryFilter filter) : base(clientId, filter) { }

        public override async Task Init()
        {
            if (Records.IsEnumerableNullOrEmpty())
            {
                await InitializeFromStoredCache();
            }
        }

        public override async Task<OptionalResult<IEnumerable<ServiceHistoryRecord>>> LoadMoreItems()
        {
            var currentIndex = Records.Count;
            
            await ServiceHistoryManager.LoadNextPageOfHistoryDataAsync(ClientId);
            await InitializeFromStoredCache();
            // Returns only the records past the previous count: 20 before and 35 after gives the
            // 15 at positions 20 to 34, and no growth gives None.
            return Records.Count <= currentIndex ? OptionalResult<IEnumerable<ServiceHistoryRecord>>.None
                       : Records.GetRange(currentIndex, Records.Count - currentIndex);
        }

        public override string GetRecordsCounter()
        {
            if (!Records.Any())
            {
                return AppStrings.ShowingZeroRecordsPattern;
            }

            // A non-empty filter that matches none of the loaded records also shows zero, even
            // though records are loaded.
            if (Filter is { } && Filter.IsNotEmpty() && !GetRecords().Any())
            {
                return AppStrings.ShowingZeroRecordsPattern;
            }

            return string.Format(AppStrings.ShowingRecordsPattern, Records.Count, TotalCount);
        }

        private async Task InitializeFromStoredCache()
        {
            var cache = await ServiceHistoryManager.GetCacheForClientAsync(ClientId);
            Records = cache.Records;
            TotalCount = cache.TotalCount;
        }
    }
}
