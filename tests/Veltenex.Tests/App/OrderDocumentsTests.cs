/*
 * Covers an order's documents screen end to end: listing, downloading through the long-press
 * action sheet and previewing. It also covers taking a photo, picking a file, editing name, type
 * and linked system, deleting, and refusing duplicate or oversized files. Camera and file picker
 * both read the next path from FilePicker.Queued, and action sheet answers come from Fake.Answers
 * in order. The documents screen, the editor and the system picker hand control on through
 * NavigationEvent. Each test captures the latest navigation arguments and opens the next screen
 * with them, then checks the screen, the disk and the server's copy of the order.
 */
using Microsoft.Maui.Storage;
using SkiaSharp;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Documents;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// An order's documents; the camera and file pickers are Android's own (Mobile.Core.Common.Droid) over the stand-in's queue.
[Collection("App")]
public class OrderDocumentsTests
{
    /// <summary>
    /// Makes sure the order is on the device first, then opens its documents screen for it.
    /// </summary>
    private static async Task<OrderDocumentsViewModel> DocumentsAsync(string order)
        => await Open<OrderDocumentsViewModel>(new OrderNavigationParameter(await OrderOnDeviceAsync(order)));

    /// <summary>
    /// Chooses Download from the long-press sheet, then polls until the row reports Loaded, since
    /// the download completes after the command returns.
    /// </summary>
    private static async Task<OrderDocumentItemViewModel> DownloadedAsync(OrderDocumentsViewModel screen, string name)
    {
        Fake.Answers.Enqueue(OrderDocumentActionType.Download);
        await screen.LongPressCommand.ExecuteAsync(screen.ItemsCollection.Single(d => d.Name == name));
        await Until(() => screen.ItemsCollection.Single(d => d.Name == name).State == DocumentLoadingState.Loaded);
        return screen.ItemsCollection.Single(d => d.Name == name);
    }

    [Fact]
    public async Task DocumentIsListedDownloadedAndOpened()
    {
        var screen = await DocumentsAsync("o1");
        // Before any download, the single document is only listed, not loaded.
        Assert.Equal(DocumentLoadingState.NotLoaded, Assert.Single(screen.ItemsCollection).State);

        var document = await DownloadedAsync(screen, "roof-access.txt");
        Assert.StartsWith("Roof hatch is on the 6th floor", File.ReadAllText(document.LocalFilePath));
        await screen.ItemSelectedCommand.ExecuteAsync(document);
        // Selecting a loaded document previews its local file.
        Assert.Contains(Fake.Called("TryPreviewFile"), a => (string)a[0] == document.LocalFilePath);
    }

    [Fact]
    public async Task PhotoIsTakenTypedLinkedToASystemAndUploaded()
    {
        var documents = await DocumentsAsync("o2");
        NavigationArgs opened = null;
        documents.NavigationEvent += (_, e) => opened = e;
        // A 1600 by 1200 JPEG at quality 95 is written to a fresh temp folder and queued as the
        // camera's result.
        var photo = Path.Combine(Directory.CreateTempSubdirectory().FullName, "camera.jpg");
        using (var bitmap = new SKBitmap(1600, 1200))
        {
            bitmap.Erase(SKColors.SteelBlue);
            File.WriteAllBytes(photo, bitmap.Encode(SKEncodedImageFormat.Jpeg, 95).ToArray());
        }
        FilePicker.Queued.Enqueue(photo);
        // Taking the photo navigates to the editor, and the handler above keeps its parameter.
        await documents.TakePhotoCommand.ExecuteAsync(null);

        var editor = await Open<OrderEditDocumentViewModel>(opened.Param);
        editor.NavigationEvent += (_, e) => opened = e;
        // Choosing the Photo type gives the generated file name the IMG prefix.
        editor.DocumentTypesDropdown.SelectedOption = "Photo";
        Assert.StartsWith("IMG", editor.FileName);
        editor.ViewSystemsCommand.Execute(null);
        var picker = await Open<OrderDocumentSystemPickerViewModel>(opened.Param);
        // Attach answers the system picker's long-press sheet. The editor learns of the link
        // asynchronously, hence the wait.
        Fake.Answers.Enqueue(OrderSystemsActionType.Attach);
        await picker.LongPressCommand.ExecuteAsync(picker.ItemsCollection.Single(s => s.SystemEntity.Id == Seeded("sy3")));
        await Until(() => editor.IsSystemLinked);
        Assert.Equal("S-201 - Air conditioner", editor.LinkedSystemDescription);
        await editor.SaveButtonCommand.ExecuteAsync(null);

        // The editor's file name has no extension; the saved document keeps the photo's .jpg.
        var name = editor.FileName + ".jpg";
        await Until(() => documents.ItemsCollection.Any(d => d.Name == name && d.State == DocumentLoadingState.Loaded));
        var uploaded = (await ServerOrderAsync(Seeded("o2"))).Documents.Single(d => d.FileName == name);
        // The server stores the type as PHOTO and a single sublink to system sy3.
        Assert.Equal(("PHOTO", Seeded("sy3")), (uploaded.DocType.Type, uploaded.Sublinks.Single().Sublink));
        var sent = await Resolve<DocumentProxy>().LoadDocument(Seeded("o2"), uploaded);
        // The bytes the server returns match the local file and are fewer than the camera's file,
        // so what is uploaded is smaller than the photo taken.
        Assert.Equal(File.ReadAllBytes(documents.ItemsCollection.Single(d => d.Name == name).LocalFilePath), sent);
        Assert.True(sent.Length < new FileInfo(photo).Length);
    }

    [Fact]
    public async Task FileWhoseNameHasADotIsAttachedUnderItsWholeName()
    {
        var documents = await DocumentsAsync("o2");
        NavigationArgs opened = null;
        documents.NavigationEvent += (_, e) => opened = e;
        // The path is queued before the file is written; Peek reads it back without removing it
        // from the queue.
        FilePicker.Queued.Enqueue(Path.Combine(Directory.CreateTempSubdirectory().FullName, "boiler-report.v2.txt"));
        File.WriteAllText(FilePicker.Queued.Peek(), "Pressure holds at 1.5 bar.");
        await documents.PickFileCommand.ExecuteAsync(null);

        var editor = await Open<OrderEditDocumentViewModel>(opened.Param);
        await editor.SaveButtonCommand.ExecuteAsync(null);

        // Only the last extension is split off, so the name keeps .v2 and reaches the server
        // whole.
        await Until(() => documents.ItemsCollection.Any(d => d.Name == "boiler-report.v2.txt"));
        Assert.Contains((await ServerOrderAsync(Seeded("o2"))).Documents, d => d.FileName == "boiler-report.v2.txt");
    }

    [Fact]
    public async Task DocumentIsRenamedRetypedAndLinkedToASystem()
    {
        var documents = await DocumentsAsync("o8");
        NavigationArgs opened = null;
        documents.NavigationEvent += (_, e) => opened = e;
        var document = await DownloadedAsync(documents, "DOCcurb-drawing.txt");
        Fake.Answers.Enqueue(OrderDocumentActionType.Edit);
        await documents.LongPressCommand.ExecuteAsync(document);

        var editor = await Open<OrderEditDocumentViewModel>(opened.Param);
        editor.NavigationEvent += (_, e) => opened = e;
        // The editor shows the existing name without its extension, and the current type. With
        // nothing changed yet, save is disabled.
        Assert.Equal(("DOCcurb-drawing", "Document"), (editor.FileName, editor.DocumentTypesDropdown.SelectedOption));
        Assert.False(editor.SaveButtonCommand.CanExecute(null));
        editor.FileName = "DOCroof-curb";
        editor.DocumentTypesDropdown.SelectedOption = "Photo";
        // Switching the type to Photo replaces the DOC prefix with IMG in the typed name.
        Assert.Equal("IMGroof-curb", editor.FileName);
        editor.ViewSystemsCommand.Execute(null);
        var picker = await Open<OrderDocumentSystemPickerViewModel>(opened.Param);
        Fake.Answers.Enqueue(OrderSystemsActionType.Attach);
        await picker.LongPressCommand.ExecuteAsync(picker.ItemsCollection.Single(s => s.SystemEntity.Id == Seeded("sy1")));
        await Until(() => editor.IsSystemLinked);
        await editor.SaveButtonCommand.ExecuteAsync(null);

        // The renamed document keeps its original .txt extension.
        await Until(() => documents.ItemsCollection.Single().Name == "IMGroof-curb.txt");
        Assert.Equal(DocumentLoadingState.Loaded, documents.ItemsCollection.Single().State);
        var changed = Assert.Single((await ServerOrderAsync(Seeded("o8"))).Documents);
        Assert.Equal(("IMGroof-curb.txt", "PHOTO", Seeded("sy1")), (changed.FileName, changed.DocType.Type, changed.Sublinks.Single().Sublink));
    }

    [Fact]
    public async Task DocumentIsDeletedAfterConfirmation()
    {
        var documents = await DocumentsAsync("o6");
        var document = await DownloadedAsync(documents, "filter-sizes.txt");
        Fake.Answers.Enqueue(OrderDocumentActionType.Delete);
        Fake.ClearCalls();
        await documents.LongPressCommand.ExecuteAsync(document);
        // Index 2 of the destructive dialog's arguments is the confirm callback, and invoking it
        // performs the delete.
        await ((Func<Task>)Fake.Called("WithDestructiveAction").Single()[2])();

        await Until(() => documents.ItemsCollection.Count == 0);
        // Deleting removes the downloaded local file as well as the server copy.
        Assert.False(File.Exists(document.LocalFilePath));
        Assert.Empty((await ServerOrderAsync(Seeded("o6"))).Documents);
    }

    [Fact]
    public async Task AFileNamedLikeAnotherDocumentOrOverFiveMegabytesCannotBeAttached()
    {
        var documents = await DocumentsAsync("o1");
        NavigationArgs opened = null;
        documents.NavigationEvent += (_, e) => opened = e;
        var folder = Directory.CreateTempSubdirectory().FullName;
        // A file named like the order's existing document is refused until it is renamed.
        FilePicker.Queued.Enqueue(Path.Combine(folder, "roof-access.txt"));
        File.WriteAllText(FilePicker.Queued.Peek(), "second copy");
        await documents.PickFileCommand.ExecuteAsync(null);
        var editor = await Open<OrderEditDocumentViewModel>(opened.Param);

        Assert.Equal(AppStrings.FileNameIsNotUniqueMessage, editor.ErrorText);
        Assert.False(editor.SaveButtonCommand.CanExecute(null));
        editor.FileName = "roof-access-2";
        Assert.True(editor.SaveButtonCommand.CanExecute(null));

        FilePicker.Queued.Enqueue(Path.Combine(folder, "manual.pdf"));
        // Six mebibytes of zeros exceed the 5 MB limit the message states, so save stays disabled.
        File.WriteAllBytes(FilePicker.Queued.Peek(), new byte[6 * 1024 * 1024]);
        await documents.PickFileCommand.ExecuteAsync(null);
        // The editor is opened again from the new navigation parameter, so the check reads the
        // second pick's state.
        editor = await Open<OrderEditDocumentViewModel>(opened.Param);
        Assert.Equal(string.Format(AppStrings.FileSizeValidationMessagePattern, 5, "MB"), editor.ErrorText);
        Assert.False(editor.SaveButtonCommand.CanExecute(null));
    }
}
