/*
 * Drives the service history list screen. It starts from a StoredHistoryData source for the client
 * in Param and maps its records to row view models. While the source reports more records, a
 * load-more row is appended whose command calls back into the list to fetch and insert the next
 * page. Filter changes arrive over the bus as HistoryFilterChangedMessage: a stored or remote
 * source is chosen for the new filter and initialized. Any failure shows an error banner and
 * restores the previous filter. Selecting a record row opens the historical order summary, and
 * Param must be set before InitializeAsync.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TinyIoC;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.InAppNotification;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory.HistoryData;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory
{
    /// <summary>
    /// Computes every display string once in the constructor, so later changes to the record are
    /// not reflected.
    /// </summary>
    public class ServiceHistoryRecordItemViewModel : ServiceHistoryItemViewModel
    {
        private readonly Entities.ServiceHistoryRecord Record;

        public ServiceHistoryRecordItemViewModel(Entities.ServiceHistoryRecord record) : base()
        {
            Record = record;
            // Shows the last scheduled date when present, otherwise the order date. The title at
            // LastServiceDateTitle follows the same choice.
            DateTime date = record.LastScheduledDate ?? record.OrderDate;
            string documentType = record.IsQuote() ? Resources.AppStrings.Quote : Resources.AppStrings.Order;

            OrderId = record.OrderId;
            OrderNumber = $"{documentType} #{record.OrderNo}";
            Status = record.OrderStatus;
            // Converted to local time but formatted with the invariant culture, so the layout does
            // not depend on device locale.
            ServicedDate = date.ToLocalTime().ToString(Constants.ServiceHistoryDateFormat, CultureInfo.InvariantCulture);
            IsJobDetailsEmpty = record.JobId.IsEmpty();
            JobId = record.JobId;
            JobDetails = record.JobDesc;
            Request = record.OrderRequest;
            DepartmentType = record.DeptDesc;
            WorkType = record.WorkTypeDesc;
            LastServiceDateTitle = record.LastScheduledDate.HasValue ? Resources.AppStrings.LastServiceDate : Resources.AppStrings.CreatedDate;
        }

        public Guid OrderId { get; }
        public string OrderNumber { get; }
        public string Status { get; }
        public string LastServiceDateTitle { get; }
        public string ServicedDate { get; }
        public bool IsJobDetailsEmpty { get; }
        public string NoJobDetailsTitle => Resources.AppStrings.NoJobDetailsTitle;
        public string JobId { get; }
        public string JobDetails { get; }
        /// <summary>
        /// Computed on each read from Request, unlike IsJobDetailsEmpty, which is fixed from JobId
        /// at construction.
        /// </summary>
        public bool IsRequestEmpty => Request.IsEmpty();
        public string NoRequestTitle => Resources.AppStrings.NoRequestTitle;
        public string Request { get; }
        public string DepartmentType { get; }
        public string WorkType { get; }
    }

    public class ServiceHistoryLoadMoreItemViewModel : ServiceHistoryItemViewModel
    {
        /// <summary>
        /// Supplied by the list view model, and awaited on every tap of the load-more row.
        /// </summary>
        private readonly Func<Task> RequestMoreRecords;
        private bool isLoading = false;

        public ServiceHistoryLoadMoreItemViewModel(Func<Task> requestMoreRecords)
        {
            RequestMoreRecords = requestMoreRecords;
            // CanExecute is false while a load runs, so repeated taps cannot start parallel page
            // requests.
            LoadMoreCommand = new AsyncRelayCommand(LoadMoreAsync, () => !IsLoading);
        }

        private async Task LoadMoreAsync()
        {
            IsLoading = true;
            // Raised after IsLoading flips so bound controls re-query CanExecute and disable
            // themselves.
            LoadMoreCommand.NotifyCanExecuteChanged();

            try
            {
                await RequestMoreRecords();
            }
            finally
            {
                // Reset in finally so the row stays usable even if the request throws.
                IsLoading = false;
                LoadMoreCommand.NotifyCanExecuteChanged();
            }
        }

        public IAsyncRelayCommand LoadMoreCommand { get; }
        public string LoadMoreTitle => Resources.AppStrings.LoadMore;
        public bool IsLoading
        {
            get => isLoading;
            private set => SetProperty(ref isLoading, value);
        }
    }

    public class ServiceHistoryListParameter
    {
        public Guid OrderId;
        public Guid ClientId;

        /// <summary>
        /// Lets Newtonsoft.Json build the parameter through this constructor, matching the JSON by
        /// parameter name.
        /// </summary>
        [JsonConstructor]
        public ServiceHistoryListParameter(Guid orderId, Guid clientId)
        {
            OrderId = orderId;
            ClientId = clientId;
        }
    }

    public class ServiceHistoryListViewModel : SMBaseFeedViewModel<ServiceHistoryItemViewModel>, IPageParameter<ServiceHistoryListParameter>
    {
        private string RecordsCounterValue;
        private bool HasFilterValue;
        private bool IsHeaderHiddenValue;
        /// <summary>
        /// The filter in force before the latest change, used only by FallbackToPreviousState.
        /// </summary>
        private ServiceHistoryFilter PreviousFilter;
        private ServiceHistoryFilter ActiveFilter;
        /// <summary>
        /// Replaced only after a new source initializes successfully, so it always refers to the
        /// last source that loaded.
        /// </summary>
        private IHistoryData CurrentHistoryData;

        [Inject] public IConnectivityStatus ConnectivityStatus { set; get; }
        [Inject] public IInAppNotificationService InAppNotificationService { set; get; }

        public ServiceHistoryListViewModel() : base()
        {
            // Filter changes from the filters screen reach this view model only through this
            // subscription.
            BusManager.Subscribe<HistoryFilterChangedMessage>(this, OnFilterChanged);
            OpenFiltersCommand = new RelayCommand(OpenFilters);
        }

        public string Title => Resources.AppStrings.ServiceHistory;
        /// <summary>
        /// Both texts are computed from HasFilter, so PopulateList raises their change
        /// notifications by hand.
        /// </summary>
        public string NoRecordsTitle => HasFilter ? Resources.AppStrings.EmptyViewTitle : Resources.AppStrings.NoServiceHistoryTitle;
        public string NoRecordsMessage => HasFilter ? Resources.AppStrings.NoServiceHistoryForFiltersMessage : Resources.AppStrings.NoServiceHistoryMessage;
        public string RecordsCounter { get => RecordsCounterValue; set => SetProperty(ref RecordsCounterValue, value); }
        public bool HasFilter { get => HasFilterValue; set => SetProperty(ref HasFilterValue, value); }
        public bool IsHeaderHidden { get => IsHeaderHiddenValue; set => SetProperty(ref IsHeaderHiddenValue, value); }
        public ServiceHistoryListParameter Param { set; get; }
        public IRelayCommand OpenFiltersCommand { get; }
        /// <summary>
        /// Passed with every banner so errors show in the container the view registered.
        /// </summary>
        public int ErrorBannerContainerIdentifier { private get; set; }

        protected override async Task OnItemSelectedAsync(ServiceHistoryItemViewModel item)
        {
            // Only record rows navigate. The load-more row and any other item fall through to the
            // base handling.
            if (item is ServiceHistoryRecordItemViewModel record)
            {
                var parameter = new OrderNavigationParameter(record.OrderId, true);
                NavigateTo(parameter, NavigationRoutes.OrderHistoricalViewSummary);
            }
            else
            {
                await base.OnItemSelectedAsync(item);
            }
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // Starts unfiltered on the stored source. ActiveFilter is an empty object rather than
            // null, and HasFilter stays false until a filter change.
            CurrentHistoryData = new StoredHistoryData(Param.ClientId);
            ActiveFilter = new ServiceHistoryFilter();

            await PopulateList();
        }

        private async Task PopulateList(IHistoryData dataSource = null)
        {
            await InitializeHistoryData(dataSource);

            // The header is hidden only when there are no records and no filter, so the filter
            // controls stay reachable when a filter matches nothing.
            var hasNoRecords = CurrentHistoryData.IsEmpty();
            var recordsToDisplay = CurrentHistoryData
                .GetRecords()
                .Select<Entities.ServiceHistoryRecord, ServiceHistoryItemViewModel>(r => new ServiceHistoryRecordItemViewModel(r))
                .ToList();

            RecordsCounter = CurrentHistoryData.GetRecordsCounter();
            IsHeaderHidden = hasNoRecords && !HasFilter;

            // The load-more row is always added last; LoadMoreItems relies on it being the final
            // item.
            if (!CurrentHistoryData.IsEmpty() && !CurrentHistoryData.HasAllRecords())
            {
                var loadMoreItemModel = new ServiceHistoryLoadMoreItemViewModel(LoadMoreItems);
                recordsToDisplay.Add(loadMoreItemModel);
            }

            ItemsCollection.ReplaceWith(recordsToDisplay);

            OnPropertyChanged(nameof(NoRecordsTitle));
            OnPropertyChanged(nameof(NoRecordsMessage));
        }

        /// <summary>
        /// A new source becomes current only after its Init succeeds, so on failure the old source
        /// stays in use. Exceptions other than the two nested types show the same timeout text.
        /// </summary>
        private  async Task InitializeHistoryData(IHistoryData newHistoryData = null)
        {
            try
            {
                if (newHistoryData == null)
                {
                    await CurrentHistoryData.Init();
                }
                else
                {
                    await newHistoryData.Init();
                    CurrentHistoryData = newHistoryData;
                }
            }
            catch (RemoteHistoryData.NoConnectivityError)
            {
                InAppNotificationService.SetInAppNotificationError(Resources.AppStrings.ServiceHistoryNoInternetError, ErrorBannerContainerIdentifier);
                await FallbackToPreviousState();
            }
            catch (RemoteHistoryData.TimeoutException)
            {
                InAppNotificationService.SetInAppNotificationError(Resources.AppStrings.ServiceHistoryFilterTimeoutError, ErrorBannerContainerIdentifier);
                await FallbackToPreviousState();
            }
            catch (Exception)
            {
                InAppNotificationService.SetInAppNotificationError(Resources.AppStrings.ServiceHistoryFilterTimeoutError, ErrorBannerContainerIdentifier);
                await FallbackToPreviousState();
            }
        }

        private async Task LoadMoreItems()
        {
            // Checked here because RemoteHistoryData.LoadMoreItems calls the proxy without a
            // connectivity check.
            if (!ConnectivityStatus.IsConnected())
            {
                InAppNotificationService.SetInAppNotificationError(Resources.AppStrings.ServiceHistoryNoInternetError, ErrorBannerContainerIdentifier);
                return;
            }

            var newRecords = await CurrentHistoryData.LoadMoreItems();

            // None means the page added no records, which is reported with the generic error.
            if (!newRecords.HasResult)
            {
                InAppNotificationService.SetInAppNotificationError(Resources.AppStrings.ServiceHistoryGenericError, ErrorBannerContainerIdentifier);
                return;
            }

            var recordCollection = newRecords.Result.Select(r => new ServiceHistoryRecordItemViewModel(r));

            // Inserts just before the load-more row. With 20 records plus the row there are 21
            // items, so insertion at index 20 keeps the row at the end.
            int recordsIndex = ItemsCollection.Count - 1;
            ItemsCollection.InsertRange(recordCollection, recordsIndex);

            recordsIndex = ItemsCollection.Count - 1;
            // Drops the load-more row once the source reports all records.
            if (CurrentHistoryData.HasAllRecords() && ItemsCollection[recordsIndex] is ServiceHistoryLoadMoreItemViewModel)
            {
                ItemsCollection.RemoveRange(recordsIndex, 1);
            }

            RecordsCounter = CurrentHistoryData.GetRecordsCounter();
        }

        /// <summary>
        /// Must be async void to act as a bus handler. Source-selection errors are caught here, and
        /// Init errors inside InitializeHistoryData.
        /// </summary>
        private async void OnFilterChanged(HistoryFilterChangedMessage message)
        {
            // Saved before replacing so a failed load can restore it.
            PreviousFilter = ActiveFilter;
            ActiveFilter = message.Parameter;
            CheckHasFilter();

            IHistoryData newDataSource;
            try
            {
                newDataSource = await AssignCurrentDataSource(ActiveFilter);
            }
            catch (Exception)
            {
                InAppNotificationService.SetInAppNotificationError(Resources.AppStrings.ServiceHistoryGenericError, ErrorBannerContainerIdentifier);
                await FallbackToPreviousState();
                return;
            }
            await PopulateList(newDataSource);
        }

        private async Task<IHistoryData> AssignCurrentDataSource(ServiceHistoryFilter newFilter)
        {
            Guid clientId = Param.ClientId;

            // A null filter returns to the unfiltered stored source.
            if (newFilter == null)
            {
                return new StoredHistoryData(clientId);
            }

            if (newFilter.IsAvailableOnlyRemotely())
            {
                return new RemoteHistoryData(clientId, newFilter);
            }

            // Loads unfiltered stored data to decide. If it already holds the full total the
            // filter is applied locally; otherwise the server is queried with the filter.
            var storedData = new StoredHistoryData(clientId);
            await storedData.Init();

            if (storedData.HasAllRecords())
            {
                return new StoredHistoryData(clientId, newFilter);
            }

            return new RemoteHistoryData(clientId, newFilter);
        }

        private void OpenFilters()
        {
            // Passes the current filter so the filters screen opens with it selected.
            ServiceHistoryFiltersParameter parameter = new ServiceHistoryFiltersParameter(Param.OrderId, ActiveFilter);
            NavigateTo(parameter, NavigationRoutes.ServiceHistoryFilters);
        }

        private void CheckHasFilter()
        {
            // A null filter and an empty filter both count as no filter.
            HasFilter = ActiveFilter != null && ActiveFilter.IsNotEmpty();
        }

        /// <summary>
        /// Restores the previous filter and re-runs Init on CurrentHistoryData, which is still the
        /// old source. The displayed items are left as they were.
        /// </summary>
        private async Task FallbackToPreviousState()
        {
            ActiveFilter = PreviousFilter;
            // Cleared so a second consecutive fallback sets ActiveFilter to null.
            PreviousFilter = null;
            CheckHasFilter();

            try
            {
                await CurrentHistoryData.Init();
            }
            catch (System.Exception)
            {
                InAppNotificationService.SetInAppNotificationError(Resources.AppStrings.ServiceHistoryGenericError, ErrorBannerContainerIdentifier);
                return;
            }
        }
    }
}
