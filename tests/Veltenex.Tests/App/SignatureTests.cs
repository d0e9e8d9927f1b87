using System.Drawing;
using Android.Views;
using Mobile.Core.Common.Droid.Services.SignaturePad.SignatureViews;
using Mobile.Core.Utilities.SignaturePad.Utils;
using SkiaSharp;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Signatures;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// Jobs 42-43: the signatures of an order and a new signature drawn on 003's signature pad.
[Collection("App")]
public class SignatureTests
{
    private static int DarkPixels(byte[] png) => SKBitmap.Decode(png).Pixels.Count(p => p.Red < 128 && p.Alpha > 0);

    [Fact]
    public async Task SignaturesOfAnOrderListAndOpenTheServersImage()
    {
        var screen = await Open<OrderSignaturesViewModel>(new OrderNavigationParameter(await OrderOnDeviceAsync("o4")));
        var row = Assert.Single(screen.ItemsCollection);
        Assert.Equal(("Customer", AppStrings.SignedBy + " Pat Gomez"), (row.Title, row.Author));
        Fake.ClearCalls();

        await screen.ItemSelectedCommand.ExecuteAsync(row);

        var preview = Fake.Called("PreviewSignature").Single();
        Assert.Equal(row.Author, preview[0]);
        Assert.True(DarkPixels((byte[])preview[2]) > 100);
    }

    [Fact]
    public async Task SignatureDrawnOnThePadIsSavedAndTheServerDrawsItsPoints()
    {
        var order = await OrderOnDeviceAsync("o1");
        var list = await Open<OrderSignaturesViewModel>(new OrderNavigationParameter(order));
        NavigationArgs opened = null;
        list.NavigationEvent += (_, e) => opened = e;
        Fake.Answers.Enqueue(1);
        await list.CreateNewSignatureCommand.ExecuteAsync(null);
        Assert.Equal(NavigationRoutes.OrderSignaturesCreate, opened.NavigationRoute);
        var screen = await Open<CreateSignatureViewModel>(opened.Param);
        Assert.Equal(("Technician", "Work completed as described."), (screen.SelectedType, screen.Disclaimer));

        // CreateSignatureFragment: after each stroke the pad's PNG and its points go to the view model.
        var pad = new SignaturePadView(Android.App.Application.Context);
        foreach (var stroke in new[] { new[] { (20f, 20f), (60f, 90f), (100f, 20f) }, [(30f, 60f), (90f, 60f)] })
        {
            foreach (var (x, y, i) in stroke.Select((p, i) => (p.Item1, p.Item2, i)))
                pad.OnTouchEvent(MotionEvent.Obtain(0, 0, i == 0 ? MotionEventActions.Down : i == stroke.Length - 1 ? MotionEventActions.Up : MotionEventActions.Move, x, y, 0));
            var image = new MemoryStream();
            await (await pad.GetImageStreamAsync(SignatureImageFormat.Png)).CopyToAsync(image);
            screen.UpdateImageData(image.ToArray(), pad.Points.Select(p => new Point((int)p.X, (int)p.Y)).ToArray());
        }
        Assert.True(screen.ClearButtonVisible);
        Assert.False(screen.SaveButtonCommand.CanExecute(null));
        screen.AuthorName = "Dana Ruiz";

        await screen.SaveButtonCommand.ExecuteAsync(null);

        await Until(() => list.ItemsCollection.Any(s => s.Author == AppStrings.SignedBy + " Dana Ruiz"));
        await FlushedAsync();
        var saved = (await Resolve<WorkOrderProxy>().GetWorkOrderDetailAsync([order])).Data[0].Signatures.Single(s => s.Signer == "Dana Ruiz");
        Assert.Equal("TECH", saved.SigType);
        Assert.True(DarkPixels(await Resolve<SignatureProxy>().LoadSignature(saved.Id)) > 100);
    }

    [Fact]
    public async Task ClearedPadCannotBeSavedAndLeavingWithANameAsksFirst()
    {
        var types = await Resolve<Veltenex.Mobile.Core.Managers.Signature.ISignaturesManager>().GetSignatureTypes();
        var screen = await Open<CreateSignatureViewModel>(new CreateSignatureParameter(await OrderOnDeviceAsync("o1"), types[0]));
        var routes = new List<NavigationRoutes>();
        screen.NavigationEvent += (_, e) => routes.Add(e.NavigationRoute);
        screen.AuthorName = "Pat Gomez";
        screen.UpdateImageData([1, 2, 3], [new Point(5, 5)]);
        Assert.True(screen.SaveButtonCommand.CanExecute(null));

        screen.ClearImageData();
        Assert.False(screen.SaveButtonCommand.CanExecute(null));
        Fake.ClearCalls();
        screen.GoBackCommand.Execute(null);
        Assert.Empty(routes);
        await ((Func<Task>)Fake.Called("WithDestructiveAction").Single()[2])();
        Assert.Equal([NavigationRoutes.Back], routes);
    }
}
