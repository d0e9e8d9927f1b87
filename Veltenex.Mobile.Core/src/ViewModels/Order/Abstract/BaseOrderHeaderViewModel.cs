/*
 * Drives the shared header of an order's detail pages: it loads the work order named by the
 * navigation parameter, lists the statuses the user may pick, lets the user change status through
 * a radio-button dialog, and offers a kebab menu and a row of tile actions. Param must be set
 * before InitializeAsync, since loading, the kebab menu and the status commands all read its
 * OrderId. Loading fills CurrentOrder and then the Statuses list. UpdateStatuses also decides
 * IsOrderCompleted, which together with IsHistorical puts the page in read-only mode and disables
 * ChangeStatusCommand. A StatusesUpdatedMessage on the bus reruns the status refresh.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using Mobile.Core.Mvvm.Common.BindingContext;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.InAppNotification;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.Services.Permissions;
using Mobile.Core.Utilities.RadioButtonDialog;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Abstract
{
    public abstract class BaseOrderHeaderViewModel : SMBasePageViewModel, IOrderHeaderViewModel, IPageParameter<OrderNavigationParameter>
    {
        private bool IsOrderCompletedValue;

        private bool IsHistoricalValue;
        private OrderNavigationParameter param;
        private string status;

        public abstract OrderActionType PageActionType { get; }
        
        protected abstract string GetKebabMenuTitle();

        [Inject]
        public IActionSheetService ModalActionSheetService { get; set; }

        [Inject]
        public IRadioButtonDialog RadioButtonDialog { get; set; }
        
        [Inject]
        public IWorkOrderManager WorkOrderManager { get; set; }

        [Inject]
        public RunWithConnectivityVeltenex RunWithConnectivity { get; set; }

        [Inject]
        public global::Mobile.Core.Utilities.IToast Toast { get; set; }

        [Inject]
        public OrderStatusCache OrderStatusCache { get; set; }

        [Inject]
        public ISMPermissionService SMPermissionService { get; set; }

        [Inject]
        public IServiceHistoryManager ServiceHistoryManager { get; set; }

        [Inject]
        public IInAppNotificationService InAppNotificationService { get; set; }
        
        [Inject] 
        public RunWithConnectivityVeltenex IRunWithConnectivity { get; set; }
        
        [Inject] 
        public OrderActionItemsProvider OrderActionItemsProvider { get; set; }
        
        [Inject]
        public global::Mobile.Core.Utilities.ILogger Logger { get; set; }
        
        public bool IsLoading { get; private set; }
        
        /// <summary>
        /// Set by the view and passed to InAppNotificationService, so the service-history error
        /// appears in this page's own banner container.
        /// </summary>
        public int ErrorBannerContainerIdentifier { private get; set; }
        
        /// <summary>
        /// The page is read-only when the order is quote-completed or was opened from history;
        /// either flag alone is enough.
        /// </summary>
        public bool IsReadOnlyAccessMode => IsOrderCompleted || IsHistorical;
        
        public bool IsOrderCompleted 
        { 
            get => IsOrderCompletedValue;
            // Every assignment, even one that leaves the value unchanged, re-raises
            // IsReadOnlyAccessMode and re-evaluates ChangeStatusCommand, because the derived flag
            // depends on two fields.
            set
            {
                SetProperty(ref IsOrderCompletedValue, value);
                OnReadOnlyAccessModeChanged();
            }
        }
        
        public bool IsHistorical
        {
            get => IsHistoricalValue;
            set
            {
                SetProperty(ref IsHistoricalValue, value);
                OnReadOnlyAccessModeChanged();
            }
        }

        public virtual string HistoricalViewNoteText => AppStrings.HistoricalViewNoteText;

        public List<ActionItemViewModel> ActionsCollection { get; }
        public IAsyncRelayCommand<ActionItemViewModel> ActionSelectedCommand { get; }
        public IAsyncRelayCommand ShowKebabMenuCommand { get; }
        public IAsyncRelayCommand ChangeStatusCommand { get; }

        public string Title { get; protected set; }
        public string Status { get => status; protected set => SetProperty(ref status, value); }

        public OrderNavigationParameter Param 
        { 
            get => param;
            set
            {
                // Raises no change notification for Param itself. It seeds both read-only flags
                // from the cached completion state and from the parameter, so read-only mode can
                // apply before the order and its statuses finish loading.
                param = value;

                IsOrderCompleted = OrderStatusCache.Get(value.OrderId);
                IsHistorical = param.IsHistorical;
            }
        }
        
        /// <summary>
        /// Holds only the selectable statuses, in the order the manager returned them. The dialog's
        /// options and its returned index both map onto this list. It starts empty, so
        /// ChangeStatusAsync does nothing until statuses have loaded.
        /// </summary>
        List<OrdSts> Statuses = new List<OrdSts>();

        protected BaseOrderHeaderViewModel()
        {
            ShowKebabMenuCommand = new SafeAsyncCommand(ShowKebabMenuAsync);
            // Disabled while the page is read-only; OnReadOnlyAccessModeChanged makes the command
            // re-query this predicate.
            ChangeStatusCommand = new SafeAsyncCommand(ChangeStatusAsync, 
                canExecute: () => !IsReadOnlyAccessMode);

            // The tile list is built once per instance, with the tile matching this page's
            // PageActionType marked as selected.
            ActionsCollection = OrderActionItemsProvider.GetActionItems(PageActionType);
            ActionSelectedCommand = new AsyncRelayCommand<ActionItemViewModel>(OnActionSelectedAsync);

            // The handler ignores the message body and refreshes the statuses for whichever order
            // Param currently names.
            BusManager.Subscribe<StatusesUpdatedMessage>(this, __ => UpdateStatuses(Param.OrderId));
        }
        
        protected WorkOrder CurrentOrder { get; private set; }

        /// <summary>
        /// Non-historical orders are always fetched from the manager. Historical ones come from the
        /// history cache when present; otherwise they are fetched under the connectivity wrapper,
        /// with IsLoading raised for the duration and reset in finally even if the fetch throws.
        /// </summary>
        private async Task InitializeCurrentOrderDetailsAsync(Guid orderId)
        {
            if (!Param.IsHistorical)
            {
                CurrentOrder = await WorkOrderManager.GetWorkOrderAsync(orderId);
                return;
            }

            if (WorkOrderManager.TryGetWorkOrderHistoryItemCachedModel(orderId, out var cachedOrder))
            {
                CurrentOrder = cachedOrder;
                return;
            }

            await IRunWithConnectivity.RunWithGifLoadingAnimation(async () =>
            {
                SwitchLoadingState(true);

                try
                {
                    CurrentOrder = await WorkOrderManager.GetWorkOrderAsHistoryItemAsync(orderId);
                }
                finally
                {
                    SwitchLoadingState(false);
                }
            });
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // Passes CancellationToken.None, so the initial load cannot be cancelled.
            await LoadDataAsync(cancellationToken: CancellationToken.None);
        }

        protected override async Task LoadDataAsync(CancellationToken cancellationToken)
        {
            await base.LoadDataAsync(cancellationToken);

            await LoadOrderData();
        }

        private async Task LoadOrderData()
        {
            var orderId = Param.OrderId;

            // The order must load first, because UpdateStatuses compares statuses against
            // CurrentOrder.Status and returns early while CurrentOrder is null.
            await InitializeCurrentOrderDetailsAsync(orderId);

            await UpdateStatuses(orderId);
        }

        private async Task UpdateStatuses(Guid orderId)
        {
            if (CurrentOrder is null)
            {
                return;
            }

            // The full list is kept for the completion check below, because the order's current
            // status may not be one the user can select.
            var statusesResult = await WorkOrderManager.GetOrderStatusesAsync(orderId);
            
            var statuses = statusesResult.Where(s => s.CanBeSelected()).ToList();

            Statuses = statuses;
            
            var isQuoteCompleted = statusesResult
                .Find(s => s.Status == CurrentOrder.Status)
                .IsOrderQuoteCompletionStatus();
            
            SetNewStatus(CurrentOrder.Status);

            // This assignment may switch the page into or out of read-only mode.
            IsOrderCompleted = isQuoteCompleted;

            // Hands the fresh completion flag to the cache, which the Param setter reads when a
            // header for this order is next given its parameter.
            OrderStatusCache.TryExchange(orderId, isQuoteCompleted);
        }

        private void SetNewStatus(string newStatus)
        {
            Status = newStatus;
            OnPropertyChanged(nameof(Status));
        }

        private void SwitchLoadingState(bool isLoading)
        {
            IsLoading = isLoading;
        }

        private async Task ShowKebabMenuAsync()
        {
            var orderId = this.Param.OrderId;

            var isOrder = !CurrentOrder.IsQuote;

            // Linked quotes are counted only for orders; for a quote, -1 is passed to the action
            // sheet in place of a count.
            var linkedQuotes = isOrder ? (await WorkOrderManager.GetLinkedQuotesAsync(Param.OrderId)).Length : -1;

            var action = await ModalActionSheetService.ShowOrderDetailsActionSheetAsync(GetKebabMenuTitle(), isOrder, CurrentOrder.IsNewFollowUpOrder(), linkedQuotes);

            // No value means the sheet was dismissed without a choice.
            if (!action.TryGetValue(out var @select))
            {
                return;    
            }

            switch (@select)
            {
                case OrderDetailsActionType.Mail:
                    NavigateTo(orderId, NavigationRoutes.OrderSendReceipt);
                    break;
                
                case OrderDetailsActionType.FollowUp:
                    NavigateTo(orderId, NavigationRoutes.OrderCreateFollowUp);
                    break;

                case OrderDetailsActionType.LinkedQuotes:
                    NavigateTo(Param.OrderId, NavigationRoutes.OrderViewLinkedQuotes);
                    break;
                
                case OrderDetailsActionType.ServiceHistory:
                    // The client id comes from the first client on the order. Navigation needs
                    // both an id and existing service-history records for that client.
                    var clientId = CurrentOrder.Client.FirstOrDefault()?.Id;
                    
                    if (Param != null && clientId is Guid cid && ServiceHistoryManager.HasRecordsForClient(cid))
                    {
                        var parameter = new ServiceHistoryListParameter(orderId, cid);
                        NavigateTo(parameter, NavigationRoutes.ServiceHistoryList);
                    }
                    else
                    {
                        // Otherwise a generic error is shown in the banner container chosen by
                        // ErrorBannerContainerIdentifier.
                        InAppNotificationService.SetInAppNotificationError(AppStrings.ServiceHistoryGenericError, ErrorBannerContainerIdentifier);
                    }
                    break;
            }
        }

        private async Task ChangeStatusAsync()
        {
            // 0. Check if we have any statuses at all
            if (Statuses.IsEnumerableNullOrEmpty())
            {
                return;
            }
            
            // 0.1. Check for location services
            if (!await SMPermissionService.RunCaptureGeolocationPermissionFlow())
            {
                return;
            }

            // 1. Open dialog
            var currentOrderStatusIndex = Statuses.FindIndex(s => s.Status == CurrentOrder.Status);
            // currentOrderStatusIndex is -1 when the order's status is not among the selectable
            // ones. The option labels are built from Statuses in the same order, so the returned
            // index addresses Statuses directly.
            var selectedDialogIndex = await RadioButtonDialog.ShowRadioButtonDialog(title: AppStrings.ChangeStatus,
                                                                                    AppStrings.OkButtonTitle,
                                                                                    AppStrings.CancelButtonTitle,
                                                                                    currentOrderStatusIndex,
                                                                                    false,
                                                                                    Statuses.Select(s => s.Status).ToArray());

            // No value means the dialog was cancelled, and nothing is sent.
            if (!selectedDialogIndex.TryGetValue(out var selectedIndex))
            {
                return;
            }

            // 2. Change status
            var selectedStatus = Statuses[selectedIndex];

            // Runs both the update and the reload under the connectivity wrapper. The result goes
            // straight to ProcessStatusChange, which treats null as the offline case.
            var newOrderStatus = await RunWithConnectivity.RunWithGifLoadingAnimation<OrdSts>(() => UpdateOrderStatus(selectedStatus.Id));

            ProcessStatusChange(newOrderStatus);
        }
        
        /// <summary>
        /// Processes the result of the status change
        /// </summary>
        /// <param name="newStatus">Can be null (when no internet connection); this is fine; we already wrote it in cache, and we'll send it when we get online again.</param>
        private void ProcessStatusChange(OrdSts newStatus)
        {
            // Do absolutely nothing if user doesn't have connectivity
            if (newStatus is null)
            {
                return;
            }
            
            SetNewStatus(newStatus.Status);

            // check if we should reload the order (ShouldReloadOrderQuoteAfterUsingThisStatus 
            if (newStatus.ShouldReloadOrderQuoteAfterUsingThisStatus(CurrentOrder, out var toastText))
            {
                // Some statuses require the order to be reloaded. The page navigates to the quote
                // or order details route, depending on whether it was opened as a linked quote,
                // then shows that status's own toast text and skips the generic toast.
                var navigationRoute = Param.IsLinkedQuote ? NavigationRoutes.OrderQuoteDetails : NavigationRoutes.OrderDetails;
                NavigateTo(navigationRoute);
                Toast.ShowToast(toastText, CoreToastLength.Long);
                return;
            }

            // Get the toast text
            var newToastText = newStatus.IsLaborItemStatus() ? AppStrings.LaborItemLogged : AppStrings.StatusUpdated;
            // Labor-item statuses get their own toast text; every other status reports a plain
            // status update.
            Toast.ShowToast(newToastText, CoreToastLength.Long);
        }

        /// <summary>
        /// Handles the status change logic: invokes the corresponding order status change method and fetches the order again.
        /// </summary>
        /// <param name="newStatusId">Id of a new status</param>
        /// <returns>The new status (of null, if we can't reach the backend (i.e. if we're offline)</returns>
        private async Task<OrdSts> UpdateOrderStatus(Guid newStatusId)
        {
            var changedStatus = await WorkOrderManager.UpdateOrderStatusAsync(CurrentOrder.Id, newStatusId);
            // The order is reloaded after the update, so ProcessStatusChange's reload check and
            // the next dialog both see the new CurrentOrder.Status.
            CurrentOrder = await WorkOrderManager.GetWorkOrderAsync(Param.OrderId);
            return changedStatus;
        }

        protected virtual Task OnActionSelectedAsync(ActionItemViewModel action)
        {
            // Announces the tile navigation on the bus, with the order id, history flag and action
            // type, before running the tile's own command.
            BusManager.Publish(new OrderTileNavigationRequestedMessage(this, Param.OrderId, Param.IsHistorical, action.OrderActionType));
            return action.SelectCommand.ExecuteAsync(null);
        }

        /// <summary>
        /// Both the bindable flag and the command's enabled state depend on IsOrderCompleted and
        /// IsHistorical, which is why each of those setters calls this.
        /// </summary>
        private void OnReadOnlyAccessModeChanged()
        {
            OnPropertyChanged(nameof(IsReadOnlyAccessMode));
            ChangeStatusCommand.NotifyCanExecuteChanged();
        }
    }
}
