/*
 * Holds the service history records behind the history screen and the server total they belong to.
 * An abstract base keeps an optional filter and answers filtered reads and emptiness and
 * completeness checks, and RemoteHistoryData fills it from the server proxy. Init must run first:
 * it fetches the first page once, throwing NoConnectivityError when offline and turning a wrapped
 * REST timeout into its own TimeoutException. LoadMoreItems then appends pages from the current
 * record count. Properties marked [Inject] are filled by TinyIoC in the base constructor.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using TinyIoC;
using Mobile.Core;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.InAppNotification;
using SQLite;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory.HistoryData;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Response;
using Veltenex.Mobile.Core.Resources;

namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory.HistoryData
{
    public abstract class BaseHistoryData : IHistoryData
    {
        protected readonly Guid ClientId;
        protected readonly ServiceHistoryFilter Filter;
        /// <summary>
        /// Starts empty so Count, GetRecords and the checks below work before any Init. Subclasses
        /// replace or append to it.
        /// </summary>
        protected List<ServiceHistoryRecord> Records = new List<ServiceHistoryRecord>(0);
        /// <summary>
        /// Stays 0 until a subclass sets it, so a fresh instance counts as both empty and complete.
        /// </summary>
        protected int TotalCount;

        public BaseHistoryData(Guid clientId, ServiceHistoryFilter filter = null)
        {
            // BuildUp runs on the runtime type, so [Inject] properties declared in subclasses such
            // as RemoteHistoryData are filled here too.
            TinyIoC.TinyIoCContainer.Current.BuildUp(this);
            ClientId = clientId;
            Filter = filter;
        }

        public abstract Task Init();

        public virtual IEnumerable<ServiceHistoryRecord> GetRecords()
        {
            // Filtering is applied lazily on every read. The list itself always keeps every loaded
            // record.
            return Records.Where(CheckFilter);
        }

        public virtual bool HasAllRecords()
        {
            // Uses >= so holding more records than the reported total still counts as complete.
            // With TotalCount 0 this is always true.
            return Records.Count >= TotalCount;
        }

        public virtual bool IsEmpty()
        {
            return Records.Count == 0 && TotalCount == 0;
        }

        public abstract Task<OptionalResult<IEnumerable<ServiceHistoryRecord>>> LoadMoreItems();

        public abstract string GetRecordsCounter();

        protected virtual bool CheckFilter(ServiceHistoryRecord record)
        {
            if (Filter == null)
            {
                return true;
            }

            // Criteria are combined with AND. Each later check runs only while the earlier ones
            // passed, and a null or empty criterion is skipped.
            bool hasPassedFilters = true;

            if (!string.IsNullOrEmpty(Filter.DocType))
            {
                hasPassedFilters = record.OrderType == Filter.DocType;
            }

            if (hasPassedFilters && !string.IsNullOrEmpty(Filter.DeptId))
            {
                hasPassedFilters = record.DeptId == Filter.DeptId;
            }

            if (hasPassedFilters && !string.IsNullOrEmpty(Filter.WorkTypeId))
            {
                hasPassedFilters = record.WorkTypeId == Filter.WorkTypeId;
            }

            if (hasPassedFilters && !string.IsNullOrEmpty(Filter.StatusId))
            {
                hasPassedFilters = record.OrderStatusId == Filter.StatusId;
            }

            if (hasPassedFilters && Filter.FromDate.HasValue)
            {
                // Both bounds are converted to UTC before comparing with OrderDate, and both are
                // inclusive. A ToDate of 18:00 local at UTC+2 keeps records up to 16:00 UTC.
                DateTime? fromDateUTC = Filter.FromDate?.ToUniversalTime();
                hasPassedFilters = record.OrderDate >= fromDateUTC.GetValueOrDefault();
            }

            if (hasPassedFilters && Filter.ToDate.HasValue)
            {
                DateTime? toDateUTC = Filter.ToDate?.ToUniversalTime();
                hasPassedFilters = record.OrderDate <= toDateUTC.GetValueOrDefault();
            }

            return hasPassedFilters;
        }
    }

    public class RemoteHistoryData : BaseHistoryData
    {
        private const int TimeoutMs = 30000;

        [Inject] public RunWithConnectivityVeltenex RunWithConnectivity { set; get; }
        [Inject] public IConnectivityStatus ConnectivityStatus { set; get; }
        [Inject] public IInAppNotificationService InAppNotificationService { set; get; }
        [Inject] public ServiceHistoryProxy Proxy { set; get; }

        public RemoteHistoryData(Guid clientId, ServiceHistoryFilter filter) : base(clientId, filter)
        { }

        public override async Task Init()
        {
            // Once records are held, a repeated Init keeps the pages already loaded instead of
            // fetching again.
            if (!Records.IsEnumerableNullOrEmpty())
            {
                return;
            }

            // Checked before the loading animation starts. The list view model catches this nested
            // exception type by name.
            if (!ConnectivityStatus.IsConnected())
            {
                throw new NoConnectivityError();
            }

            var newRecords = await RunWithConnectivity.RunWithGifLoadingAnimation(async () => {
                try
                {
                    // The first page always starts at index 0, in "DESC" order, with the filter
                    // sent to the server.
                    return await Proxy.LoadServiceHistoryPage(ClientId, 0, "DESC", Filter);
                }
                catch (Exception exception)
                {
                    // Only an exception whose inner is a RestException wrapping
                    // System.TimeoutException becomes the nested TimeoutException. Every other
                    // failure is rethrown unchanged.
                    if (exception.InnerException is RestException restException && restException.InnerException is System.TimeoutException)
                    {
                        throw new TimeoutException();
                    }
                    throw;
                }
            });

            // Copied into a new list so later appends in LoadMoreItems modify this instance's own
            // list.
            Records = new List<ServiceHistoryRecord>(newRecords.Records);
            TotalCount = newRecords.TotalCount;
        }

        public override async Task<OptionalResult<IEnumerable<ServiceHistoryRecord>>> LoadMoreItems()
        {
            // The next page's offset is the number of records already held, so with 20 held the
            // request starts at 20.
            int startIndex = Records.Count;

            var newRecords = await Proxy.LoadServiceHistoryPage(ClientId, startIndex, "DESC", Filter);

            Records.InsertRange(Records.Count, newRecords.Records);

            int endIndex = Records.Count;

            // Returns only the newly appended slice: going from 20 to 35 records gives
            // GetRange(20, 15). An empty page gives None.
            return (endIndex > startIndex) ? Records.GetRange(startIndex, endIndex - startIndex) : OptionalResult<IEnumerable<ServiceHistoryRecord>>.None;
        }

        public override string GetRecordsCounter()
        {
            // A zero total under a non-empty filter gets the dedicated zero-records text instead
            // of the "x of y" pattern.
            if (TotalCount == 0 && Filter != null && Filter.IsNotEmpty())
            {
                return AppStrings.ShowingZeroRecordsPattern;
            }
            return string.Format(AppStrings.ShowingRecordsPattern, Records.Count, TotalCount);
        }

        public class NoConnectivityError : Exception { }
        public class TimeoutException : Exception { }
    }
}
