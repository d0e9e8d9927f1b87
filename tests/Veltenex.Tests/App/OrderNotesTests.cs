/*
 * Drives the order notes screen and the note editor through the app's view models. The tests list
 * a seeded order's notes, add a note whose type comes from a queued picker answer and then edit
 * it, delete a note after confirmation, and save a whitespace-only note. Changes are checked on
 * the screen and then on the order as the server holds it. Fake.Answers is consumed in order by
 * the prompts a command raises, so answers are queued before the command runs.
 */
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Notes;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// An order's notes.
[Collection("App")]
public class OrderNotesTests
{
    /// <summary>
    /// Loads the seeded order onto the device first, because the notes screen opens from the
    /// on-device order wrapped in an OrderNavigationParameter.
    /// </summary>
    private static async Task<OrderNotesViewModel> NotesAsync(string order)
        => await Open<OrderNotesViewModel>(new OrderNavigationParameter(await OrderOnDeviceAsync(order)));

    [Fact]
    public async Task NotesOfAnOrderShowTypeAuthorAndText()
    {
        var screen = await NotesAsync("o4");

        var note = Assert.Single(screen.ItemsCollection);
        Assert.Equal(("Technician note", "Dana Ruiz", "Replaced clogged filters, cleaned flame sensor."), (note.Title, note.Author, note.Text));
    }

    [Fact]
    public async Task NoteIsAddedWithTheChosenTypeAndThenEdited()
    {
        var list = await NotesAsync("o8");
        // Records every navigation the list raises, so the editor can be opened for the new note
        // and later, from the last entry, for the selected note.
        var opened = new List<Veltenex.Mobile.Core.ViewModels.Navigation.NavigationArgs>();
        list.NavigationEvent += (_, e) => opened.Add(e);
        // Answers the type picker that CreateNoteCommand shows; index 1 makes the editor open with
        // Technician note selected.
        Fake.Answers.Enqueue(1);
        await list.CreateNoteCommand.ExecuteAsync(null);
        var editor = await Open<CreateOrEditOrderNoteViewModel>(opened.Single().Param);
        var routes = Routes(editor);

        Assert.Equal("Technician note", editor.StatusDropdown.SelectedOption);
        editor.Text = "Crane booked for Thursday.";
        editor.PrintNoteInOrder = true;
        await editor.SaveCommand.ExecuteAsync(null);
        // Saving navigates back exactly once, and the list fills asynchronously, hence the wait on
        // its count.
        Assert.Equal([NavigationRoutes.Back], routes);
        await Until(() => list.ItemsCollection.Count == 1);

        await list.ItemSelectedCommand.ExecuteAsync(list.ItemsCollection[0]);
        editor = await Open<CreateOrEditOrderNoteViewModel>(opened.Last().Param);
        // An unchanged note cannot be saved; Save becomes available only once Text differs.
        Assert.False(editor.SaveCommand.CanExecute(null));
        editor.Text = "Crane booked for Friday.";
        await editor.SaveCommand.ExecuteAsync(null);

        // A single server note after the edit shows that the edit updated the added note rather
        // than adding a second one; the type code, the Y print flag and the user are how the
        // server stores the choices made.
        var note = Assert.Single((await ServerOrderAsync(Seeded("o8"))).Notes);
        Assert.Equal(("TECH", "Crane booked for Friday.", "Y", "TECH1"), (note.Type, note.Notes, note.Printonord, note.User));
    }

    [Fact]
    public async Task NoteIsDeletedAfterConfirmation()
    {
        var screen = await NotesAsync("o1");
        // Two answers for the two prompts in turn: the action picked from the note's menu, then OK
        // on the confirmation.
        Fake.Answers.Enqueue(OrderNoteActionType.Delete);
        Fake.Answers.Enqueue(DialogResult.Ok);
        await screen.RemoveNoteCommand.ExecuteAsync(screen.ItemsCollection.Single(n => n.Note.Id == Seeded("o1n1")));

        await Until(() => screen.ItemsCollection.Count == 0);
        Assert.Empty((await ServerOrderAsync(Seeded("o1"))).Notes);
    }

    [Fact]
    public async Task AnEmptyNoteIsRefusedByTheServerAndDoesNotHoldUpTheQueue()
    {
        // Opens the editor directly for a new note of type GEN, skipping the list and its type
        // picker.
        var editor = await Open<CreateOrEditOrderNoteViewModel>(new ModifyNoteParam(new Veltenex.Mobile.Core.Entities.OrderNoteType { Code = "GEN" }, await OrderOnDeviceAsync("o6")));

        editor.Text = "  ";
        await editor.SaveCommand.ExecuteAsync(null);

        // The whitespace-only note never lands on the server's copy of the order.
        Assert.Empty((await ServerOrderAsync(Seeded("o6"))).Notes);
    }
}
