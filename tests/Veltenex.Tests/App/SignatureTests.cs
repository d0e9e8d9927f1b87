/*
 * Covers an order's signatures: listing them and previewing the server's image, drawing a new one
 * on the real signature pad inside CreateSignatureFragment, and the create screen's rules for
 * saving and leaving. The drawing test hosts the fragment in an AppCompatActivity and posts touch
 * events to the main queue; RunMainQueue must run between steps for fragment transactions, posts
 * and bindings to take effect. Images are judged by counting dark pixels with SkiaSharp rather
 * than by comparing bytes.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using Google.Android.Material.TextField;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Fragments;
using Resource = _Microsoft.Android.Resource.Designer.Resource;
using Mobile.Core.Common.Droid.Services.SignaturePad.SignatureViews;
using SkiaSharp;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Signatures;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// The signatures of an order and a new signature drawn on Mobile.Core.Common.Droid's signature pad.
[Collection("App")]
public class SignatureTests
{
    /// <summary>
    /// Counts pixels that are not transparent and have a red channel below 128, a rough sign that
    /// ink is present.
    /// </summary>
    private static int DarkPixels(byte[] png) => SKBitmap.Decode(png).Pixels.Count(p => p.Red < 128 && p.Alpha > 0);

    [Fact]
    public async Task SignaturesOfAnOrderListAndOpenTheServersImage()
    {
        var screen = await Open<OrderSignaturesViewModel>(new OrderNavigationParameter(await OrderOnDeviceAsync("o4")));
        // Assert.Single also fails if the order has more than one signature.
        var row = Assert.Single(screen.ItemsCollection);
        Assert.Equal(("Customer", AppStrings.SignedBy + " Pat Gomez"), (row.Title, row.Author));
        Fake.ClearCalls();

        // The preview is a recorded service call whose first argument is the signer text and whose
        // third is the image bytes.
        await screen.ItemSelectedCommand.ExecuteAsync(row);

        var preview = Fake.Called("PreviewSignature").Single();
        Assert.Equal(row.Author, preview[0]);
        // More than 100 dark pixels shows that a drawn image arrived, not a blank one.
        Assert.True(DarkPixels((byte[])preview[2]) > 100);
    }

    [Fact]
    public async Task SignatureDrawnOnThePadIsSavedAndTheServerDrawsItsPoints()
    {
        var order = await OrderOnDeviceAsync("o1");
        var list = await Open<OrderSignaturesViewModel>(new OrderNavigationParameter(order));
        // The queued 1 answers the prompt that CreateNewSignatureCommand raises.
        Fake.Answers.Enqueue(1);
        var opened = await NavigatedAsync(list, () => list.CreateNewSignatureCommand.ExecuteAsync(null));
        Assert.Equal(NavigationRoutes.OrderSignaturesCreate, opened.NavigationRoute);
        // OrderSignaturesFragment opens CreateSignatureFragment with the parameter; its pad is Mobile.Core.Common.Droid's SignaturePadView.
        Application.Context.StartActivity(new Intent(Application.Context, typeof(AppCompatActivity)));
        // Running the queue starts the activity, so ActivityThread.Current is the new host.
        RunMainQueue();
        var host = (AppCompatActivity)ActivityThread.Current;
        var fragment = new CreateSignatureFragment();
        // The fragment gets the navigation parameter before it is added, so its view model is made
        // for this order.
        fragment.AddNavigationParam(opened.Param);
        host.SupportFragmentManager.BeginTransaction().Add(Android.Resource.Id.Content, fragment).Commit();
        // Commit only queues the transaction; running the queue creates the view and the view
        // model.
        RunMainQueue();
        var screen = fragment.ViewModel;
        Assert.Equal(("Technician", "Work completed as described."), (screen.SelectedType, screen.Disclaimer));

        // The pad is the first child of the container frame layout.
        var pad = (SignaturePadView)fragment.View.FindViewById<ViewGroup>(Resource.Id.createSignature_signatureContainer_frameLayout).GetChildAt(0);
        var imagesHandedOver = 0;
        // Counts each time the save command's state is raised again, which happens once per stroke
        // handed over.
        screen.SaveButtonCommand.CanExecuteChanged += (_, _) => imagesHandedOver++;
        // Two strokes, a three-point V and a two-point line; the first point of each is Down, the
        // last Up and any point between them Move.
        foreach (var stroke in new[] { new[] { (20f, 20f), (60f, 90f), (100f, 20f) }, [(30f, 60f), (90f, 60f)] })
            foreach (var (x, y, i) in stroke.Select((p, i) => (p.Item1, p.Item2, i)))
                MainQueue.Post(() => pad.DispatchTouchEvent(MotionEvent.Obtain(0, 0, i == 0 ? MotionEventActions.Down : i == stroke.Length - 1 ? MotionEventActions.Up : MotionEventActions.Move, x, y, 0)));
        // After each stroke the screen hands the pad's image and points to the view model.
        await Until(() => { RunMainQueue(); return imagesHandedOver == 2; });
        Assert.True(screen.ClearButtonVisible);
        // With strokes but no author name the signature cannot be saved yet.
        Assert.False(screen.SaveButtonCommand.CanExecute(null));
        // Text typed into the name field reaches the view model through the fragment's bindings
        // once the queue runs.
        fragment.View.FindViewById<TextInputLayout>(Resource.Id.createSignature_authorName_inputLayout).EditText.Text = "Dana Ruiz";
        await Until(() => { RunMainQueue(); return screen.SaveButtonCommand.CanExecute(null); });

        // Saved as the toolbar's save button does; the screen is closed first, as its way back needs the app's main activity.
        host.Finish();
        RunMainQueue();
        await screen.SaveButtonCommand.ExecuteAsync(null);

        // The list screen refreshes and shows the new signer.
        await Until(() => list.ItemsCollection.Any(s => s.Author == AppStrings.SignedBy + " Dana Ruiz"));
        var saved = (await ServerOrderAsync(order)).Signatures.Single(s => s.Signer == "Dana Ruiz");
        // The Technician type chosen on the screen is stored as TECH.
        Assert.Equal("TECH", saved.SigType);
        Assert.True(DarkPixels(await Resolve<SignatureProxy>().LoadSignature(saved.Id)) > 100);
    }

    [Fact]
    public async Task ClearedPadCannotBeSavedAndLeavingWithANameAsksFirst()
    {
        // Uses the first signature type and opens the screen without any fragment.
        var types = await Resolve<Veltenex.Mobile.Core.Managers.Signature.ISignaturesManager>().GetSignatureTypes();
        var screen = await Open<CreateSignatureViewModel>(new CreateSignatureParameter(await OrderOnDeviceAsync("o1"), types[0]));
        // Routes records every navigation the screen makes.
        var routes = Routes(screen);
        screen.AuthorName = "Pat Gomez";
        // Any non-empty image and point list count as a drawn signature.
        screen.UpdateImageData([1, 2, 3], [new System.Drawing.Point(5, 5)]);
        Assert.True(screen.SaveButtonCommand.CanExecute(null));

        screen.ClearImageData();
        Assert.False(screen.SaveButtonCommand.CanExecute(null));
        Fake.ClearCalls();
        screen.GoBackCommand.Execute(null);
        // Leaving with a name typed but a cleared pad still asks before navigating.
        Assert.Empty(routes);
        // Running the confirmation's third argument navigates back exactly once.
        await ((Func<Task>)Fake.Called("WithDestructiveAction").Single()[2])();
        Assert.Equal([NavigationRoutes.Back], routes);
    }
}
