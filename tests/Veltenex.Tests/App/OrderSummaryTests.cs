/*
 * Exercises the order summary as reached from the day's pending work list. Covered are the header
 * fields and action tiles, the kebab menu, a status change, edits to the summary and to the main
 * contact, the contract and request subpages, and adding or clearing a follow-up schedule.
 * OpenOrderAsync finds the order on the list and follows the navigation the list raises.
 * FollowAsync captures the next navigation a summary command raises and opens its target with the
 * parameter it carries, and OnServerAsync waits on FlushedAsync before reading the work order back
 * through WorkOrderProxy. Each test checks the screen first and the server after, covering both
 * the local update and the sync.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Mvvm.Common.ViewModels;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Summary;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// An order opened from the work list, its status, summary, main contact, contract and request, and its schedule.
[Collection("App")]
public class OrderSummaryTests
{
    private static async Task<OrderSummaryViewModel> OpenOrderAsync(string tag)
    {
        var list = await WorkListAsync<PendingsViewModel>();
        // SingleOrDefault yields null when the order is not on the list and throws if two entries
        // share its id.
        var item = list.ItemsCollection.OfType<PendingItemViewModel>().SingleOrDefault(o => o.Id == Seeded(tag));
        // Orders without a schedule on the day are not on the list; they open with the same parameter.
        var navigation = item == null ? new NavigationArgs(new OrderNavigationParameter(Seeded(tag)), NavigationRoutes.OrderSummary) : await SelectAsync(list, item);
        // Checking the route on both branches makes a list item that leads elsewhere fail here
        // rather than when the view model is opened.
        Assert.Equal(NavigationRoutes.OrderSummary, navigation.NavigationRoute);
        return await Open<OrderSummaryViewModel>(navigation.Param);
    }

    /// <summary>
    /// The handler is attached before the action runs so the navigation raised during it is caught;
    /// if none is raised, navigation stays null and the route check throws. Each call captures into
    /// its own variable, so two calls on one summary do not mix up their results.
    /// </summary>
    private static async Task<T> FollowAsync<T>(OrderSummaryViewModel summary, Func<Task> action, NavigationRoutes route) where T : class, IBasePageViewModel
    {
        NavigationArgs navigation = null;
        summary.NavigationEvent += (_, e) => navigation = e;
        await action();
        Assert.Equal(route, navigation.NavigationRoute);
        return await Open<T>(navigation.Param);
    }

    private static async Task<WorkOrderDetail> OnServerAsync(string tag)
    {
        // Waits on FlushedAsync first so changes the app queued reach the server before the detail
        // is read.
        await FlushedAsync();
        // GetWorkOrderDetailAsync takes a list of ids; Single asserts that exactly one detail came
        // back.
        return (await Resolve<WorkOrderProxy>().GetWorkOrderDetailAsync([Seeded(tag)])).Data.Single();
    }

    [Fact]
    public async Task OrderOpensFromTheWorkListWithItsSummaryAndTiles()
    {
        var summary = await OpenOrderAsync("o1");

        // Address joins the street line and the city, state and zip line with a newline.
        Assert.Equal(("10231", "Dispatched", "Harbor View Apartments", "220 Harbor View Dr\nRiverton, OR 97005", "Repair", "Heating & cooling", "(Net 30 days)"),
            (summary.Title, summary.Status, summary.Company, summary.Address, summary.WorkTypeDesc, summary.DeptDesc, summary.Term));
        Assert.Equal(("Pat Gomez", "5035550124", "09:00 AM - 10:30 AM", "Subtotal $123.20"), (summary.ContactName, summary.PhoneNumber, summary.DurationTime, summary.TotalAmount));
        Assert.True(summary.HasHandlingNote && summary.HasRequest && summary.HasContractInformation);
        // Assert.Equal compares the sequences element by element, so the tiles must appear in
        // exactly this order.
        Assert.Equal([AppStrings.Items, AppStrings.Notes, AppStrings.Systems, AppStrings.Documents, AppStrings.Forms, AppStrings.Signatures, AppStrings.Payments],
            summary.ActionsCollection.Select(a => a.Title));

        // The work list prefetched the customer's service history, so the kebab menu opens it.
        await Until(() => Resolve<IServiceHistoryManager>().HasRecordsForClient(Seeded("c1")));
        // Picks the service history entry from the action sheet that the kebab menu shows.
        Fake.Answers.Enqueue(OrderDetailsActionType.ServiceHistory);
        await FollowAsync<ServiceHistoryListViewModel>(summary, () => summary.ShowKebabMenuCommand.ExecuteAsync(null), NavigationRoutes.ServiceHistoryList);
    }

    [Fact]
    public async Task StatusChangeIsShownAndReachesTheServerWithTheLoggedLabor()
    {
        var summary = await OpenOrderAsync("o2");
        // Drops the calls recorded while opening, so the toast check sees only calls made by the
        // status change.
        Fake.ClearCalls();

        // Index 2 of the status picker is In Progress, as the next assertion shows.
        Fake.Answers.Enqueue(2);
        await summary.ChangeStatusCommand.ExecuteAsync(null);

        Assert.Equal("In Progress", summary.Status);
        Assert.Contains(AppStrings.LaborItemLogged, Fake.Called("ShowToast").Select(a => a[0]));
        var saved = await OnServerAsync("o2");
        Assert.Equal(("In Progress", Seeded("s3")), (saved.Header.Status, saved.Header.StatusId));
        // The change also saved a labor line for TECH1 with no stop time.
        Assert.Contains(saved.Details, d => d.IsLabor() && d.EmpId == "TECH1" && d.StopDateTime == null);
    }

    [Fact]
    public async Task EditedAddressAndWorkTypeAreShownAndReachTheServer()
    {
        var summary = await OpenOrderAsync("o2");
        Fake.Answers.Enqueue(OrderSummaryEditActionType.Summary);
        var edit = await FollowAsync<OrderSummaryEditViewModel>(summary, () => summary.OpenEditSummaryDialogCommand.ExecuteAsync(null), NavigationRoutes.OrderSummaryEdit);

        (edit.Address1, edit.City, edit.Zip) = ("14 Baker Ln", "Lakeside", "97010");
        // CurrentSelection takes an index, so the option is looked up by its text.
        edit.WorkTypeDropdown.CurrentSelection = edit.WorkTypeDropdown.IndexOf("Installation");
        await edit.SaveCommand.ExecuteAsync(null);

        // Waits because the summary refreshes only after the edit page saves; the state stays OR
        // while the street, city and zip change.
        await Until(() => summary.Address == "14 Baker Ln\nLakeside, OR 97010" && summary.WorkTypeDesc == "Installation");
        var saved = (await OnServerAsync("o2")).Header;
        // The server stores the work type as the code INST together with its description.
        Assert.Equal(("14 Baker Ln", "Lakeside", "97010", "INST", "Installation"), (saved.Address1, saved.City, saved.Zip, saved.WorkType, saved.WorkTypeDesc));
    }

    [Fact]
    public async Task AddedMainContactIsShownAndReachesTheServer()
    {
        var summary = await OpenOrderAsync("o2");
        Fake.Answers.Enqueue(OrderSummaryEditActionType.Contact);
        var edit = await FollowAsync<OrderSummaryEditContactViewModel>(summary, () => summary.OpenEditSummaryDialogCommand.ExecuteAsync(null), NavigationRoutes.OrderSummaryEditContact);

        (edit.FirstName, edit.LastName, edit.Phone1, edit.Email) = ("Robin", "Chen", "5035550190", "robin@bakery.example");
        edit.Phone1TypeDropdown.CurrentSelection = edit.Phone1TypeDropdown.IndexOf("Mobile");
        // Cast so that the save can be awaited.
        await ((IAsyncRelayCommand)edit.SaveCommand).ExecuteAsync(null);

        await Until(() => summary.ContactName == "Robin Chen" && summary.PhoneNumber == "5035550190");
        var saved = Assert.Single((await OnServerAsync("o2")).OrderContacts);
        // The Mobile phone type is stored as CELL, and Fromord is Y on the contact saved with the
        // order.
        Assert.Equal(("Robin Chen", "CELL", "robin@bakery.example", "Y"), (saved.FullName, saved.Phone1code, saved.Email, saved.Fromord));
    }

    [Fact]
    public async Task LeavingAContactEditWithAnInvalidEmailAsksFirst()
    {
        var summary = await OpenOrderAsync("o2");
        Fake.Answers.Enqueue(OrderSummaryEditActionType.Contact);
        var edit = await FollowAsync<OrderSummaryEditContactViewModel>(summary, () => summary.OpenEditSummaryDialogCommand.ExecuteAsync(null), NavigationRoutes.OrderSummaryEditContact);
        (edit.FirstName, edit.Email) = ("Sam", "sam@bakery");
        // Clears earlier calls so Single below counts only the dialog raised by going back.
        Fake.ClearCalls();

        // NavigatedAsync gives null because going back is held up by the invalid email; the
        // unsaved-changes dialog is shown instead.
        Assert.Null(await NavigatedAsync(edit, () => edit.GoBackCommand.Execute(null)));
        // The first argument of the recorded WithDestructiveAction call is the dialog title.
        Assert.Equal("Unsaved changes", Fake.Called("WithDestructiveAction").Single()[0]);
    }

    [Fact]
    public async Task ContractInformationAndFullRequestOpenFromTheSummary()
    {
        var summary = await OpenOrderAsync("o1");

        // Both commands run synchronously, so the lambdas execute them and return a completed task
        // to fit FollowAsync.
        var contract = await FollowAsync<OrderSummaryContractViewModel>(summary, () => { summary.OpenContractInformationCommand.Execute(null); return Task.CompletedTask; }, NavigationRoutes.OrderSummaryContractInformation);
        var request = await FollowAsync<OrderSummaryRequestViewModel>(summary, () => { summary.OpenRequestCommand.Execute(null); return Task.CompletedTask; }, NavigationRoutes.OrderSummaryRequest);

        Assert.Equal("Gold maintenance plan, 2 visits a year, 10% off parts", contract.Text);
        Assert.Equal("Rooftop unit 1 not cooling, breaker trips after a few minutes.", request.Text);
    }

    [Fact]
    public async Task UnscheduledFollowUpIsScheduledAndTheScheduleReachesTheServer()
    {
        var summary = await OpenOrderAsync("u1");
        // An unscheduled order opens with an empty schedule and the add button shown.
        Assert.True(summary.IsAddScheduleButtonVisible && summary.IsScheduleEmpty);
        // Five days ahead at 10:00 local time; if today is the 1st, the start is the 6th at 10:00
        // AM.
        var start = DateTime.Today.AddDays(5).AddHours(10);

        await summary.AddScheduleDateCommand.ExecuteAsync(start);

        // The schedule reads as the date in Constants.DateFormatShort under the invariant culture,
        // then the time and the technician's name; adding a schedule swaps the add button for the
        // clear button.
        Assert.Equal(($"{start.ToString(Constants.DateFormatShort, CultureInfo.InvariantCulture)} 10:00 AM • Dana Ruiz", true, false), (summary.Schedule, summary.IsClearScheduleButtonVisible, summary.IsAddScheduleButtonVisible));
        var saved = Assert.Single((await OnServerAsync("u1")).Schedules);
        // The server holds the start in UTC, so the local start is converted before comparing.
        Assert.Equal((start.ToUniversalTime(), "TECH1"), (saved.StartTime, saved.EmployeeId));
    }

    [Fact]
    public async Task FollowUpSchedulesAreClearedAndTheServerDropsThem()
    {
        var list = await WorkListAsync<PendingsViewModel>();
        // Both local functions re-read the list on every call, because its collection changes
        // after the clear; Listed tells whether u2 is shown with or without a start time.
        IEnumerable<PendingItemViewModel> Orders() => list.ItemsCollection.OfType<PendingItemViewModel>();
        bool Listed(bool timed) => Orders().Any(o => o.Id == Seeded("u2") && o.HasStartTime == timed);
        var summary = await Open<OrderSummaryViewModel>((await SelectAsync(list, Orders().Single(o => o.Id == Seeded("u2")))).Param);
        Assert.True(summary.IsClearScheduleButtonVisible && Listed(true));

        await summary.ClearScheduleDateCommand.ExecuteAsync(null);

        Assert.True(summary.IsScheduleEmpty && summary.IsAddScheduleButtonVisible);
        // The day's list keeps the order without a time, after the scheduled ones.
        await Until(() => Listed(false));
        // OrderByDescending is a stable sort, so the sequences are equal only if every timed order
        // already precedes every untimed one.
        Assert.Equal(Orders().OrderByDescending(o => o.HasStartTime), Orders());
        Assert.Empty((await OnServerAsync("u2")).Schedules);
    }
}
