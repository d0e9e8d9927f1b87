/*
 * Covers an order's systems list and the screens it leads to. The tests detach a system through
 * the long-press menu, attach a customer system not yet on the order, create a system, and edit an
 * existing one. Each change is checked on the list and on the server's copy of the order.
 * SystemsAsync loads the order onto the device before opening the list, and the long-press menu's
 * choice is queued in Fake.Answers before the command runs.
 */
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Systems;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// The equipment (systems) on an order.
[Collection("App")]
public class OrderSystemsTests
{
    private static async Task<OrderSystemsViewModel> SystemsAsync(string order)
        => await Open<OrderSystemsViewModel>(new OrderNavigationParameter(await OrderOnDeviceAsync(order)));

    [Fact]
    public async Task SystemsOfAnOrderShowAndOneIsDetached()
    {
        var screen = await SystemsAsync("o6");

        var system = Assert.Single(screen.ItemsCollection);
        // Title joins the system's code and its type with " - ".
        Assert.Equal(("S-201 - Air conditioner", "Make-up air unit", "Kitchen"), (system.Title, system.Description, system.Location));
        Fake.Answers.Enqueue(OrderSystemsActionType.Detach);
        await screen.LongPressCommand.ExecuteAsync(system);

        Assert.Empty(screen.ItemsCollection);
        // The first argument of each recorded ShowToast call is the toast text.
        Assert.Contains(Fake.Called("ShowToast"), a => (string)a[0] == AppStrings.SystemUnlinked);
        Assert.Empty((await ServerOrderAsync(Seeded("o6"))).Systems);
    }

    [Fact]
    public async Task CustomerSystemNotYetOnTheOrderIsAttached()
    {
        var systems = await SystemsAsync("o8");
        var routes = Routes(systems);
        // The first action of the list's hint opens the customer's systems, a navigation the
        // Routes recorder captures.
        systems.HintText.Actions[0]();
        // This screen is opened with the order id itself rather than a navigation parameter.
        var screen = await Open<OrderClientSystemsViewModel>(Seeded("o8"));

        Assert.Equal([NavigationRoutes.OrderClientSystems], routes);
        // Only the customer's system that is not already on the order is offered.
        var offered = Assert.Single(screen.ItemsCollection);
        Assert.Equal("S-102 - Furnace", offered.Title);
        Fake.Answers.Enqueue(OrderSystemsActionType.Attach);
        await screen.LongPressCommand.ExecuteAsync(offered);

        // The original list refreshes after the attach, going from one system to two.
        await Until(() => systems.ItemsCollection.Count == 2);
        // The server's systems come back in this id order, the existing one before the attached
        // one.
        Assert.Equal([Seeded("sy1"), Seeded("sy2")], (await ServerOrderAsync(Seeded("o8"))).Systems.Select(s => s.Id));
    }

    [Fact]
    public async Task SystemIsCreatedOnTheOrderAndAnExistingOneEdited()
    {
        var list = await SystemsAsync("u1");
        NavigationArgs opened = null;
        list.NavigationEvent += (_, e) => opened = e;
        list.CreateSystemCommand.Execute(null);
        var editor = await Open<CreateOrEditOrderSystemViewModel>(opened.Param);

        // Both dropdowns are set by option text.
        editor.TypesDropdown.SelectedOption = "Water heater";
        editor.ManufacturerDropdown.SelectedOption = "Coldline";
        (editor.Description, editor.SerialNumber, editor.ModelNumber, editor.Location) = ("Booster heater", "CL-900", "BH-9", "Dish room");
        await editor.AddNewSystemCommand.ExecuteAsync(null);
        await Until(() => list.ItemsCollection.Count == 1);
        var created = (await ServerOrderAsync(Seeded("u1"))).Systems.Single();
        // The server stores the type as the code WH, and the manufacturer and location as entered.
        Assert.Equal(("WH", "Coldline", "Dish room"), (created.Type, created.Manufact, created.Location));

        list = await SystemsAsync("o1");
        // A new list is opened for o1, so a handler is attached to it as well.
        list.NavigationEvent += (_, e) => opened = e;
        await list.ItemSelectedCommand.ExecuteAsync(list.ItemsCollection.Single(s => s.SystemEntity.Id == Seeded("sy1")));
        editor = await Open<CreateOrEditOrderSystemViewModel>(opened.Param);
        Assert.Equal(("Air conditioner", "Aerotherm", "AT-88213"), (editor.TypesDropdown.SelectedOption, editor.ManufacturerDropdown.SelectedOption, editor.SerialNumber));
        // An unchanged system cannot be saved; editing the serial number enables Save.
        Assert.False(editor.SaveEditedSystemCommand.CanExecute(null));
        editor.SerialNumber = "AT-90001";
        await editor.SaveEditedSystemCommand.ExecuteAsync(null);
        var edited = (await ServerOrderAsync(Seeded("o1"))).Systems.Single();
        // Only the serial number changed; the location and manufacturer keep their earlier values.
        Assert.Equal(("AT-90001", "Roof", "Aerotherm"), (edited.SerialNo, edited.Location, edited.Manufact));
    }
}
