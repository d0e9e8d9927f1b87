/*
 * Checks the home work list through its three view models, which all follow the date chosen on
 * HomeViewModel. The first test waits until the combined layout and the appointment count have
 * loaded, compares rows, then moves to tomorrow and back to today. The second answers an order's
 * kebab menu twice and checks the call placed and the map link launched.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home.Abstract;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// The home work list of a chosen day in its three layouts, and calling or finding the customer from it.
[Collection("App")]
public class WorkListTests
{
    /// <summary>
    /// Renders each kind of row in its own way; any other kind shows as ?, so an unexpected row
    /// stands out in a failing assert.
    /// </summary>
    private static string[] Rows(HomeSubPageViewModel<HomeItemViewModel> page) => page.ItemsCollection.Select(item => item switch
    {
        PendingItemViewModel order => $"{order.ItemId} {order.StartTime}",
        AppointmentItemViewModel appointment => appointment.Title,
        HomeSectionItemViewModel section => section.SectionStringPresentation,
        _ => "?"
    }).ToArray();

    [Fact]
    public async Task WorkListShowsTheChosenDaysOrdersAndAppointmentsInEachLayout()
    {
        await LogInAsync();
        var pendings = await Open<PendingsViewModel>();
        var appointments = await Open<AppointmentsViewModel>();
        var combined = await Open<CombinedLayoutHomeViewModel>();
        using var home = await Open<HomeViewModel>();
        await Until(() => combined.ItemsCollection.Count > 5 && home.AppointmentsCount == 4);

        // The rows from index 1 on are compared, leaving the first row out.
        Assert.Equal(["10231 09:00 AM", "Site meeting", "10232 01:00 PM", "5011 03:30 PM", "Phone call"], Rows(combined)[1..6]);
        Assert.Equal(["10231 09:00 AM", "10232 01:00 PM", "5011 03:30 PM"], Rows(pendings)[1..4]);
        Assert.Equal(4, appointments.ItemsCollection.Count);

        // Awaited, so the pages have reloaded for tomorrow before the asserts run.
        await ((IAsyncRelayCommand)home.ChangeDateCommand).ExecuteAsync(DateTime.Today.AddDays(1));

        // The stored orders without a schedule follow the day's, without a time.
        Assert.Equal("10235 08:30 AM", Rows(pendings)[1]);
        // Unscheduled orders have an empty start time, so their rows end with the separating
        // space.
        Assert.All(Rows(pendings)[2..], row => Assert.EndsWith(" ", row));
        Assert.Empty(appointments.ItemsCollection);
        Assert.Equal(0, home.AppointmentsCount);
        // Returns to today so later tests in the collection see today's list.
        await ((IAsyncRelayCommand)home.ChangeDateCommand).ExecuteAsync(DateTime.Today);
    }

    [Fact]
    public async Task KebabMenuCallsTheCustomerOrOpensDirections()
    {
        var pendings = await WorkListAsync<PendingsViewModel>();
        var order = pendings.ItemsCollection.OfType<PendingItemViewModel>().First();
        Fake.ClearCalls();

        Fake.Answers.Enqueue(PendingItemActionType.Call);
        await order.ShowKebabMenuCommand.ExecuteAsync(null);
        Fake.Answers.Enqueue(PendingItemActionType.Direction);
        await order.ShowKebabMenuCommand.ExecuteAsync(null);

        // Each answer is queued before its own command; only the Call answer places a call.
        Assert.Equal(["5035550124"], Fake.Called("MakeCallTo").Select(a => a[0]));
        // The Direction answer opens a maps link built from the order's customer.
        Assert.Equal("http://maps.google.com/?daddr=220+Harbor+View+Dr%0ARiverton%2C+OR+97005", Launcher.Opened.Last().AbsoluteUri);
    }
}
