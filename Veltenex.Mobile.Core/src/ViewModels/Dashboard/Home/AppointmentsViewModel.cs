/*
 * Keeps the home appointments list in step with the current date. Initialization loads appointment
 * statuses into AppointmentStatusCache. Each refresh, whether it comes from base data updates or
 * from an AppointmentUpdatedMessage, reads the current date, fetches that day's appointments and
 * replaces the whole collection with sorted item view models.
 */
using System.Linq;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.ViewModels.Appointment;
using TinyIoC;
using Veltenex.Mobile.Core.Managers.Appointment;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Dashboard.Home;

public class AppointmentsViewModel : HomeSubPageViewModel<HomeItemViewModel>, IEmptyStateAwareViewModel
{
    [Inject]
    public IAppointmentManager AppointmentManager { get; set; }

    public override string EmptyViewTitle       => AppStrings.AppointmentsEmptyViewTitle;
    public override string EmptyViewDescription => AppStrings.EmptyViewDescription;

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        
        var statuses = await AppointmentManager.GetStatusesAsync();
        // Statuses are cached once per initialization, after base setup, and later refreshes do
        // not reload them.
        AppointmentStatusCache.UpdateStatuses(statuses);
    }

    protected override void SubscribeToDataUpdates()
    {
        BusManager.Subscribe<AppointmentUpdatedMessage>(this, OnAppointmentUpdated);
    }

    private async Task RefreshItemsAsync(DateTime filterDateLocal)
    {
        AppointmentItemViewModel[] viewModels;
        var                        data = await AppointmentManager.GetAppointmentsByDateAsync(DateTimeRange.Create(filterDateLocal));
        viewModels = ProduceAppointmentsViewModelsAsync(data.ToArray());

        ItemsCollection.ReplaceWith(viewModels);
    }

    private static AppointmentItemViewModel[] ProduceAppointmentsViewModelsAsync(Entities.Appointment[] appointmentsItems)
    {
        // Appointments are sorted by start time, then end time, so when two start together the one
        // ending first comes first. Every item is built with its title hidden.
        var viewModels = appointmentsItems.OrderBy(a => a.StartTime)
                                          .ThenBy(a => a.EndTime)
                                          .Select(a => new AppointmentItemViewModel(a, false))
                                          .ToArray();

        return viewModels;
    }

    /// <summary>
    /// Bus handlers return void, so the refresh runs as async void and the publisher does not wait
    /// for it.
    /// </summary>
    private async void OnAppointmentUpdated(AppointmentUpdatedMessage obj)
    {
        await Refresh();
    }

    protected override async Task UpdateDataInternally()
    {
        await Refresh();
    }

    private async Task Refresh()
    {
        DateTime currentDate = await GetCurrentDate();

        await RefreshItemsAsync(currentDate);
    }
}
