/*
 * Base class for home tab list pages. Each page registers itself with WorkListCoordinator during
 * initialization. The first Update call subscribes to data updates once, and every call, including
 * the first, refreshes the data through UpdateDataInternally. Selecting an item stores its state
 * in the matching cache before navigating, so the target page can read it when its parameter is
 * set.
 */
using System;
using System.Threading.Tasks;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Appointment.Abstract;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard.Home.Abstract
{
    public abstract class HomeSubPageViewModel<TViewModel> : SMBaseFeedViewModel<TViewModel>,
        IHomeSubPage,
        IEmptyStateAwareViewModel
        where TViewModel : HomeItemViewModel
    {
        /// <summary>
        /// Ensures SubscribeToDataUpdates runs only once, on the first Update call.
        /// </summary>
        private bool initialDataLoaded;

        public abstract string EmptyViewTitle { get; }
        public abstract string EmptyViewDescription { get; }

        [Inject] public IWorkOrderManager WorkOrderManager { get; set; }
        [Inject] public OrderStatusCache OrderStatusCache { get; set; }
        [Inject] public AppointmentStatusCache AppointmentStatusCache { get; set; }
        [Inject] public IMobilePreferencesManager MobilePreferencesManager { get; set; }
        [TinyIoC.Inject] public WorkListCoordinator WorkListCoordinator { get; set; }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            WorkListCoordinator.AddPage(this);
        }

        public async Task Update()
        {
            if (!initialDataLoaded)
            {
                initialDataLoaded = true;
                SubscribeToDataUpdates();
            }
            await UpdateDataInternally();
        }

        protected abstract Task UpdateDataInternally();

        protected abstract void SubscribeToDataUpdates();

        protected override async Task OnItemSelectedAsync(TViewModel item)
        {
            // Orders cache their completion flag and open the summary with false as the second
            // parameter. Appointments cache the appointment and open details by Guid. Other item
            // types only reach the base call.
            switch (item)
            {
                case PendingItemViewModel orderItem:
                    var param = new OrderNavigationParameter(orderItem.Id, false);
                    OrderStatusCache.Put(orderItem.Id, orderItem.IsCompleted);
                    NavigateTo(param, NavigationRoutes.OrderSummary);
                    break;

                case AppointmentItemViewModel appointmentItem:
                    AppointmentStatusCache.Put(appointmentItem.Id, appointmentItem.Appointment);
                    NavigateTo(appointmentItem.Id, NavigationRoutes.AppointmentDetails);
                    break;

                default:
                    break;
            }

            await base.OnItemSelectedAsync(item);
        }

        /// <summary>
        /// Returns the SelectedDateLocal value from preferences; the task completes without
        /// awaiting anything.
        /// </summary>
        protected async Task<DateTime> GetCurrentDate()
        {
            return MobilePreferencesManager.SelectedDateLocal;
        }
    }
}
