/*
 * Drives the appointment screens through the app's view models and checks both what each screen
 * shows and what the server then holds. Each test opens a seeded appointment from the work list
 * through OpenAppointmentAsync. It answers any prompt by queuing a value on Fake before running
 * the command that shows the prompt. It then reads the stored appointment back through
 * OnServerAsync, which first waits for queued writes to flush.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Appointment;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// An appointment opened from the work list, its status, its note and its type and contact.
[Collection("App")]
public class AppointmentTests
{
    /// <summary>
    /// Finds the work-list row whose Id is the seeded id for the tag. Single throws if no row or
    /// several rows match. It selects that row, checks that the route taken is the details screen,
    /// and opens that screen with the route's parameter.
    /// </summary>
    private static async Task<AppointmentDetailsViewModel> OpenAppointmentAsync(string tag)
    {
        var list = await WorkListAsync<AppointmentsViewModel>();
        var navigation = await SelectAsync(list, list.ItemsCollection.OfType<AppointmentItemViewModel>().Single(a => a.Id == Seeded(tag)));
        Assert.Equal(NavigationRoutes.AppointmentDetails, navigation.NavigationRoute);
        return await Open<AppointmentDetailsViewModel>(navigation.Param);
    }

    /// <summary>
    /// Flushing first matters: edits travel through a write queue, so fetching at once could read
    /// the server before the edit lands. The proxy takes a batch of ids, and one id in must give
    /// exactly one detail back, which Single enforces.
    /// </summary>
    private static async Task<ApppointmentDetail> OnServerAsync(string tag)
    {
        await FlushedAsync();
        return (await Resolve<AppointmentProxy>().GetAppointmentsDetailAsync([Seeded(tag)])).Data.Single();
    }

    [Fact]
    public async Task AppointmentOpensFromTheWorkListWithItsDetails()
    {
        var details = await OpenAppointmentAsync("a1");

        // Date is cut to its first 19 characters, so only the leading time range is compared and
        // whatever follows it in the string is ignored.
        Assert.Equal(("Site meeting", "Scheduled", "Robin Chen", "503-555-0188", "9 Maple St\nRiverton, OR 97003", "11:00 AM - 11:30 AM", "2 Participants", "Walk the kitchen with the owner."),
            (details.AppointmentTitle, details.Status, details.ContactName, details.Phone, details.Address, details.Date[..19], details.AttendeesCount, details.AppointmentNote));
        // Attendees are compared by full name in the order the collection holds them.
        Assert.Equal(["Dana Ruiz", "Sam Ortiz"], details.AttendeesCollection.Select(a => a.FullName));
    }

    [Fact]
    public async Task StatusChangeIsShownAndReachesTheServer()
    {
        var details = await OpenAppointmentAsync("a4");

        // Queues the position of Confirmed among the selectable statuses, so the status picker
        // shown by ChangeStatusCommand returns that entry as the user's choice.
        Fake.Answers.Enqueue(details.SelectableStatuses.FindIndex(s => s.Status == "Confirmed"));
        await details.ChangeStatusCommand.ExecuteAsync(null);

        Assert.Equal("Confirmed", details.Status);
        Assert.Equal("Confirmed", (await OnServerAsync("a4")).Status);
    }

    [Fact]
    public async Task NoteIsAddedAndReachesTheServer()
    {
        var details = await OpenAppointmentAsync("a5");
        // Checks that the add-note entry is offered on this appointment before it is used.
        Assert.True(details.IsAddAppointmentNoteVisible);

        // Queues the text that the note prompt hands back when EditAppointmentNoteCommand shows
        // it.
        Fake.Answers.Enqueue("Gate code 4411");
        await details.EditAppointmentNoteCommand.ExecuteAsync(null);

        Assert.Equal("Gate code 4411", details.AppointmentNote);
        Assert.Equal("Gate code 4411", (await OnServerAsync("a5")).Note);
    }

    [Fact]
    public async Task EditedTypeContactAndPhoneAreShownAndReachTheServer()
    {
        var details = await OpenAppointmentAsync("a6");
        // Keeps the latest navigation. This lets the test check the route chosen from the kebab
        // menu and, after the handler is also attached to the edit screen, that screen's back
        // navigation.
        NavigationArgs navigation = null;
        details.NavigationEvent += (_, e) => navigation = e;
        Fake.Answers.Enqueue(AppointmentDetailsActionType.Edit);
        await details.ShowKebabMenuCommand.ExecuteAsync(null);
        Assert.Equal(NavigationRoutes.AppointmentEdit, navigation.NavigationRoute);
        var edit = await Open<EditAppointmentViewModel>(navigation.Param);
        edit.NavigationEvent += (_, e) => navigation = e;

        // The type is chosen by the index of its label. On the server the same choice shows as the
        // activity code CALL, checked at the end.
        edit.TypesDropdown.CurrentSelection = edit.TypesDropdown.IndexOf("Phone call");
        (edit.ContactName, edit.Phone) = ("Robin Chen Jr", "5035550777");
        await edit.SaveCommand.ExecuteAsync(null);

        Assert.Equal(NavigationRoutes.Back, navigation.NavigationRoute);
        // The details screen refreshes asynchronously after the edit screen saves, so the test
        // polls until both the title and the contact show the new values.
        await Until(() => details.AppointmentTitle == "Phone call" && details.ContactName == "Robin Chen Jr");
        var saved = await OnServerAsync("a6");
        Assert.Equal(("CALL", "Robin Chen Jr", "5035550777"), (saved.ActivityCode, saved.Contact, saved.Phone));
    }
}
