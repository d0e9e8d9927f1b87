/*
 * Base view model for an order or quote header feed. It tracks the order's current status and
 * whether the page is read-only, and it drives the kebab menu and the status-change dialog. The
 * order of calls is: setting Param seeds the completed and historical flags, then InitializeAsync
 * loads CurrentOrder and the statuses. A StatusesUpdatedMessage on the bus reloads the statuses
 * later. A status change runs from the dialog, through UpdateOrderStatus with a loading animation,
 * to ProcessStatusChange. Param must be set before InitializeAsync, because every lookup uses
 * Param.OrderId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.InAppNotification;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.Services.Permissions;
using Mobile.Core.Utilities.RadioButtonDialog;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Abstract
{
	public abstract class BaseOrderHeaderFeedViewModel<TItem> : SMBaseFeedViewModel<TItem>, IOrderHeaderFeedViewModel where TItem : SMFeedItemViewModel
	{
		bool IsOrderCompletedValue;
		bool IsHistoricalValue;
		OrderNavigationParameter param;

		[Inject]
		public IActionSheetService ModalActionSheetService { get; set; }

		[Inject]
		public IRadioButtonDialog RadioButtonDialog { get; set; }

		[Inject]
		public IWorkOrderManager WorkOrderManager { get; set; }

		[Inject]
		public RunWithConnectivityVeltenex RunWithConnectivity { get; set; }

		[Inject]
		public IToast Toast { get; set; }

		[Inject]
		public OrderStatusCache OrderStatusCache { get; set; }

		[Inject]
		public ISMPermissionService SMPermissionService { get; set; }

		[Inject]
		public IServiceHistoryManager ServiceHistoryManager { get; set; }

		[Inject]
		public IInAppNotificationService InAppNotificationService { get; set; }

		[Inject]
		public OrderActionItemsProvider OrderActionItemsProvider { get; set; }

		public virtual string EmptyViewTitle { get; } = string.Empty;

		public virtual string EmptyViewDescription { get; } = string.Empty;

		/// <summary>
		/// Holds only the selectable statuses and is replaced on each UpdateStatuses. The dialog's
		/// options are built from this list, so a chosen index maps straight back into it.
		/// </summary>
		List<OrdSts> Statuses = new List<OrdSts>();

		/// <summary>
		/// This is re-raised from the IsHistorical setter and from OnItemsCollectionChanged, so the
		/// note appears or hides as either input changes.
		/// </summary>
		public virtual bool ShouldDisplayHistoricalViewNote => IsHistorical && IsNotEmpty;

		public virtual string HistoricalViewNoteText => AppStrings.HistoricalViewNoteText;

		/// <summary>
		/// This is passed to the in-app notification service so the service-history error banner
		/// shows in this page's container.
		/// </summary>
		public int ErrorBannerContainerIdentifier { protected get; set; }

		public abstract OrderActionType PageActionType { get; }

		protected BaseOrderHeaderFeedViewModel()
		{
			ShowKebabMenuCommand = new SafeAsyncCommand(ShowKebabMenuAsync);
			// Change status is disabled while the page is read-only. OnReadOnlyAccessModeChanged
			// calls NotifyCanExecuteChanged so the button state refreshes.
			ChangeStatusCommand = new SafeAsyncCommand(ChangeStatusAsync, () => !IsReadOnlyAccessMode);

			ActionsCollection = OrderActionItemsProvider.GetActionItems(PageActionType);
			ActionSelectedCommand = new AsyncRelayCommand<ActionItemViewModel>(OnActionSelectedAsync, AsyncCommandOptions.None);

			// Statuses are reloaded whenever another part of the app publishes a
			// StatusesUpdatedMessage.
			BusManager.Subscribe<StatusesUpdatedMessage>(this, _ => UpdateStatuses());
		}

		/// <summary>
		/// A completed order or a historical view is read-only.
		/// </summary>
		public bool IsReadOnlyAccessMode => IsOrderCompleted || IsHistorical;

		public bool IsOrderCompleted
		{
			get => IsOrderCompletedValue;
			set
			{
				// The result of SetProperty is ignored, so the dependent notifications below fire
				// even when the value did not change.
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
				OnPropertyChanged(nameof(ShouldDisplayHistoricalViewNote));
				OnReadOnlyAccessModeChanged();
			}
		}

		public List<ActionItemViewModel> ActionsCollection { get; }

		public IAsyncRelayCommand<ActionItemViewModel> ActionSelectedCommand { get; }

		public IAsyncRelayCommand ShowKebabMenuCommand { get; }

		public IAsyncRelayCommand ChangeStatusCommand { get; }

		public string Title { get; protected set; }

		public string Status { get; private set; }

		/// <summary>
		/// The setter reads value.OrderId, so a null value throws. The completed flag is seeded
		/// from the cache here and refined later by UpdateStatuses.
		/// </summary>
		public OrderNavigationParameter Param
		{
			get => param;
			set
			{
				param = value;
				Guid orderId = value.OrderId;
				IsOrderCompleted = OrderStatusCache.Get(orderId);
				IsHistorical = param.IsHistorical;
			}
		}

		protected WorkOrder CurrentOrder { get; private set; }

		/// <summary>
		/// The order is loaded before UpdateStatuses runs, because that method compares statuses
		/// against CurrentOrder.Status.
		/// </summary>
		public override async Task InitializeAsync()
		{
			await base.InitializeAsync();

			CurrentOrder = await WorkOrderManager.GetWorkOrderAsync(Param.OrderId);

			await UpdateStatuses();
		}

		/// <summary>
		/// The dialog keeps only the selectable statuses, but completion is judged from the full
		/// list, because the current status may not be selectable. The result is written back to
		/// OrderStatusCache so later Param assignments read it.
		/// </summary>
		private async Task UpdateStatuses()
		{
			var statuses = await WorkOrderManager.GetOrderStatusesAsync(Param.OrderId);
			var selectable = statuses.Where(s => s.CanBeSelected()).ToList();

			Statuses = selectable;

			bool isOrderCompleted = statuses.Find(s => s.Status == CurrentOrder.Status).IsOrderQuoteCompletionStatus();
			SetNewStatus(CurrentOrder.Status);

			IsOrderCompleted = isOrderCompleted;
			OrderStatusCache.TryExchange(Param.OrderId, isOrderCompleted);
		}

		/// <summary>
		/// A null address yields a null title.
		/// </summary>
		protected virtual string GetKebabMenuTitle() => CurrentOrder.Address?.GetFullAddress();

		protected override void OnItemsCollectionChanged()
		{
			base.OnItemsCollectionChanged();

			OnPropertyChanged(nameof(ShouldDisplayHistoricalViewNote));
		}

		private async Task ShowKebabMenuAsync()
		{
			var orderId = Param.OrderId;
			bool isOrder = !CurrentOrder.IsQuote;

			// The linked-quote count is fetched only for orders. Quotes pass -1.
			int linkedQuotes = isOrder ? (await WorkOrderManager.GetLinkedQuotesAsync(Param.OrderId)).Length : -1;
			var result = await ModalActionSheetService.ShowOrderDetailsActionSheetAsync(GetKebabMenuTitle(), isOrder, CurrentOrder.IsNewFollowUpOrder(), linkedQuotes);

			// A dismissed sheet returns no value, so nothing happens.
			if (!result.TryGetValue(out var action))
			{
				return;
			}

			switch (action)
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
					Guid? clientId = CurrentOrder.Client.FirstOrDefault()?.Id;

					// With no client, no history records, or no Param, an error banner is shown
					// instead of navigating.
					if (Param != null && clientId.HasValue && ServiceHistoryManager.HasRecordsForClient(clientId.Value))
					{
						var parameter = new ServiceHistoryListParameter(orderId, clientId.Value);
						NavigateTo(parameter, NavigationRoutes.ServiceHistoryList);
					}
					else
					{
						InAppNotificationService.SetInAppNotificationError(AppStrings.ServiceHistoryGenericError, ErrorBannerContainerIdentifier);
					}
					break;
			}
		}

		private async Task ChangeStatusAsync()
		{
			// With no selectable statuses there is nothing to offer, so the dialog is skipped.
			if (Statuses.IsEnumerableNullOrEmpty())
			{
				return;
			}

			// The geolocation permission flow must succeed before the dialog opens.
			if (!await SMPermissionService.RunCaptureGeolocationPermissionFlow())
			{
				return;
			}

			// FindIndex gives -1 when the current status is not selectable. That value is passed
			// as the preselected index.
			int currentStatusIndex = Statuses.FindIndex(s => s.Status == CurrentOrder.Status);

			var result = await RadioButtonDialog.ShowRadioButtonDialog(AppStrings.ChangeStatus, AppStrings.OkButtonTitle, AppStrings.CancelButtonTitle, currentStatusIndex, false, Statuses.Select(s => s.Status).ToArray());
			if (!result.TryGetValue(out var selectedStatusIndex))
			{
				return;
			}

			var selectedStatus = Statuses[selectedStatusIndex];
			// The update runs through the connectivity helper with a loading animation. A null
			// result is ignored by ProcessStatusChange.
			var changedStatus = await RunWithConnectivity.RunWithGifLoadingAnimation(() => UpdateOrderStatus(selectedStatus.Id));

			ProcessStatusChange(changedStatus);
		}

		private void ProcessStatusChange(OrdSts newStatus)
		{
			if (newStatus == null)
			{
				return;
			}

			SetNewStatus(newStatus.Status);

			// Some statuses require the order to be reloaded. The page navigates back to the order
			// view, or to the linked-quote view, and shows the returned message instead of the
			// usual toast.
			if (newStatus.ShouldReloadOrderQuoteAfterUsingThisStatus(CurrentOrder, out string message))
			{
				var route = Param.IsLinkedQuote ? NavigationRoutes.OrderViewLinkedQuote : NavigationRoutes.OrderView;

				NavigateTo(route);
				Toast.ShowToast(message);

				return;
			}

			// Labor-item statuses get their own toast text.
			string toast = newStatus.IsLaborItemStatus() ? AppStrings.LaborItemLogged : AppStrings.StatusUpdated;
			Toast.ShowToast(toast);
		}

		private async Task<OrdSts> UpdateOrderStatus(Guid newStatusId)
		{
			// CurrentOrder is reloaded after the update so later comparisons in ChangeStatusAsync
			// and UpdateStatuses use the new status.
			var changedStatus = await WorkOrderManager.UpdateOrderStatusAsync(CurrentOrder.Id, newStatusId);

			CurrentOrder = await WorkOrderManager.GetWorkOrderAsync(Param.OrderId);
			return changedStatus;
		}

		private void SetNewStatus(string newStatus)
		{
			Status = newStatus;
			OnPropertyChanged(nameof(Status));
			// EmptyViewDescription is re-raised alongside Status so bindings re-read it.
			OnPropertyChanged(nameof(EmptyViewDescription));
		}

		private Task OnActionSelectedAsync(ActionItemViewModel action)
		{
			// The navigation message is published first, then the item's own select command runs.
			BusManager.Publish(new OrderTileNavigationRequestedMessage(this, Param.OrderId, Param.IsHistorical, action.OrderActionType));
			return action.SelectCommand.ExecuteAsync(null);
		}

		private void OnReadOnlyAccessModeChanged()
		{
			OnPropertyChanged(nameof(EmptyViewDescription));
			OnPropertyChanged(nameof(IsReadOnlyAccessMode));

			ChangeStatusCommand.NotifyCanExecuteChanged();
		}

		/// <summary>
		/// Explicit interface member that exposes the base feed's IsEmpty.
		/// </summary>
		bool IOrderHeaderFeedViewModel.IsEmpty => IsEmpty;
	}
}
