/*
 * Tests the order payment screens end to end: amounts owed and paid, removing a transaction, and
 * cash, manual check, hosted-page card, stored-card and scanned-check payments. It also covers
 * check-scanner refusals and the e-mailed receipt. Most tests enter through PayWithAsync, which
 * opens the payment detail, taps Pay and opens the page type the test names. They then wait for
 * the new transaction on the detail screen and read the order's payments back from the server. The
 * card tests talk to the hosted payment page over HTTP and pass its answer to the web-view page,
 * while the scanned-check test starts the Android scanner activity and clicks its buttons.
 * ServerData is shared with the server side and is read under its lock.
 */
using System.Text;
using Android.App;
using Android.Content;
using Microsoft.Maui.Storage;
using SkiaSharp;
using Veltenex.Mobile.Droid.Views.Activities;
using Resource = _Microsoft.Android.Resource.Designer.Resource;
using System.Text.Json.Nodes;
using Mobile.Core.CheckScanner.Common.FTNI;
using Veltenex.Mobile.Core.Managers.CheckScanner;
using CheckFiles = Mobile.Core.CheckScanner.Common.Constants.Constants;
using System.Text.RegularExpressions;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.ViewModels.Order.Receipt;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Order.Payment;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Xunit;
using static Veltenex.Tests.App.AppFixture;

namespace Veltenex.Tests.App;

// What is owed and paid on an order, removing a transaction, cash, check, scanned check, hosted-page and
// stored-card payments, and the e-mailed receipt.
[Collection("App")]
public class PaymentTests
{
    private static async Task<OrderPaymentDetailViewModel> PaymentsAsync(string tag)
        => await Open<OrderPaymentDetailViewModel>(new OrderNavigationParameter(await OrderOnDeviceAsync(tag)));

    /// <summary>
    /// Takes the order's id, already resolved from its tag by the caller, and returns the payments
    /// on the server's copy of the order.
    /// </summary>
    private static async Task<List<Veltenex.Mobile.Core.Entities.Payment>> ServerPaymentsAsync(Guid order) => (await ServerOrderAsync(order)).Payments;

    /// <summary>
    /// Opens the order's payments, taps Pay and opens the chosen payment page with the parameter the screen hands on.
    /// </summary>
    private static async Task<(OrderPaymentDetailViewModel Detail, T Page)> PayWithAsync<T>(string tag) where T : SMBasePageViewModel
    {
        var detail = await PaymentsAsync(tag);
        // The Pay tap must navigate to the new-payment route; its parameter is what each payment
        // page is opened with.
        var pay = await NavigatedAsync(detail, () => detail.PayCommand.ExecuteAsync(null));
        Assert.Equal(NavigationRoutes.OrderNewPayment, pay.NavigationRoute);
        return (detail, await Open<T>(pay.Param));
    }

    /// <summary>
    /// The last e-mail the stand-in servers sent.
    /// </summary>
    public static JsonNode LastMail()
    {
        // Locks ServerData so the outbox is not read while a send appends to it, and returns a
        // deep clone so the caller's node is detached from the shared tree; Last throws when
        // nothing has been sent.
        lock (ServerData)
            return ServerData.Outbox.Last().DeepClone();
    }

    [Fact]
    public async Task OwedAndPaidShowTheServersTaxAndTheTransactions()
    {
        var screen = await PaymentsAsync("o4");

        // Order o4: a subtotal of 165.00 plus 10.72 tax gives 175.72, and less the 100.00 paid in
        // one cash transaction leaves 75.72 due.
        Assert.Equal("$100.00", screen.PaidToDate);
        Assert.Equal(["$100.00"], screen.ItemsCollection.Select(t => t.Amount));
        Assert.Equal(TransactionType.Cash, screen.ItemsCollection[0].Type);
        Assert.Equal(AppStrings.Pay, screen.ButtonTitle);
        Assert.Equal(["$165.00", "$10.72", "$175.72", "$75.72"], new[] { screen.ServiceSubTotal, screen.Tax, screen.TotalAmount, screen.BalanceDue });
        // Pay cannot run on this order's screen even though 75.72 is still due.
        Assert.False(screen.PayCommand.CanExecute(null));
    }

    [Fact]
    public async Task RemovedCashTransactionLeavesTheScreenAndTheServer()
    {
        var screen = await PaymentsAsync("o6");
        var payment = Seeded("o6p1");
        // Clears earlier calls so the Single lookup below finds only the confirmation raised by
        // the removal.
        Fake.ClearCalls();
        Fake.Answers.Enqueue(OrderTransactionActionType.Delete);

        await ((CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)screen.RemoveTransactionCommand)
            .ExecuteAsync(screen.ItemsCollection.Single(t => t.Id == payment));
        // The confirmation's third argument is the action it runs on confirm; invoking it does
        // what a confirming tap would.
        await ((Func<Task>)Fake.Called("WithDestructiveAction").Single()[2])();

        Assert.DoesNotContain(screen.ItemsCollection, t => t.Id == payment);
        // With its only payment gone, the amount paid to date on o6 falls to $0.00.
        Assert.Equal("$0.00", screen.PaidToDate);
        Assert.DoesNotContain(await ServerPaymentsAsync(Seeded("o6")), p => p.Id == payment);
    }

    [Fact]
    public async Task CashPaymentIsListedAndReachesTheServer()
    {
        var (detail, cash) = await PayWithAsync<OrderCashPaymentViewModel>("o2");
        var balance = detail.BalanceDue;
        // The cash page starts with the whole balance due as its amount, without the dollar sign.
        Assert.Equal(balance, "$" + cash.Amount);
        cash.Amount = "20.00";
        cash.DocumentNumber = "R-300";
        // The button title puts the amount, formatted as currency, into AppStrings.PayPattern.
        Assert.Equal(string.Format(AppStrings.PayPattern, "$20.00"), cash.PayButtonTitle);

        await cash.PayCommand.ExecuteAsync(null);

        await Until(() => detail.ItemsCollection.Any(t => t.Type == TransactionType.Cash && t.Amount == "$20.00"));
        // For cash, the document number is sent in ChkCcNo, which is how the payment is found.
        var sent = Assert.Single(await ServerPaymentsAsync(Seeded("o2")), p => p.ChkCcNo == "R-300");
        Assert.Equal(("Cash", 20m), (sent.PayType, sent.Amount));
    }

    [Fact]
    public async Task CashAmountEmptyOrZeroIsRefusedAndOverTheBalanceLeavesNothingDue()
    {
        var (detail, cash) = await PayWithAsync<OrderCashPaymentViewModel>("o6");
        cash.DocumentNumber = "R-301";
        // Both an empty amount and zero keep Pay disabled.
        foreach (var amount in new[] { "", "0.00" })
        {
            cash.Amount = amount;
            Assert.False(cash.PayCommand.CanExecute(null));
        }

        // An amount far above the balance is accepted; the balance then shows $0.00 rather than a
        // negative value.
        cash.Amount = "5000.00";
        await cash.PayCommand.ExecuteAsync(null);

        // Matches the 5000.00 payment shown with a thousands separator, such as $5,000.00, without
        // pinning the cents.
        await Until(() => detail.PaidToDate.StartsWith("$5,0"));
        Assert.Equal("$0.00", detail.BalanceDue);
        // Waits for the queued payment to be sent before the test ends.
        await FlushedAsync();
    }

    [Fact]
    public async Task ManualCheckPaymentShowsItsNumberAndReachesTheServer()
    {
        var (detail, check) = await PayWithAsync<OrderCheckPaymentViewModel>("o2");
        check.Amount = "12.34";
        // A check payment needs a check number, so Pay stays disabled with only an amount.
        Assert.False(check.PayCommand.CanExecute(null));
        check.CheckNumber = "4471";
        check.ReferenceMemo = "deposit";

        await check.PayCommand.ExecuteAsync(null);

        // The transaction shows its number as "Check #4471".
        await Until(() => detail.ItemsCollection.Any(t => t.CheckInfo == "Check #4471" && t.Amount == "$12.34"));
        Assert.Equal("Check", Assert.Single(await ServerPaymentsAsync(Seeded("o2")), p => p.ChkCcNo == "4471").PayType);
    }

    [Fact]
    public async Task ReceiptGoesToTheCheckedContactAndAnAddedAddressAndABadAddressIsRefused()
    {
        var order = await OrderOnDeviceAsync("o1");
        var screen = await Open<SendReceiptViewModel>(order);
        // Only the order's contact is listed at first, and sending is not yet possible.
        Assert.Equal(["pat.gomez@harborview.example"], screen.ItemsCollection.Select(r => r.Email));
        Assert.False(screen.SendReceiptCommand.CanExecute(null));

        screen.AdditionalEmail = "not-an-address";
        screen.AddToListCommand.Execute(null);
        // An address that fails validation sets the validation message and is not listed.
        Assert.Equal(AppStrings.EmailValidationMessage, screen.ValidationErrorMessage);
        screen.AdditionalEmail = "ap@harborview.example";
        screen.AddToListCommand.Execute(null);
        // The valid address was added as the second item; checking it puts it on the mail.
        screen.ItemsCollection[1].IsChecked = true;
        await screen.SendReceiptCommand.ExecuteAsync(null);

        // Waits for the send to reach the server before reading the outbox.
        await FlushedAsync();
        var mail = LastMail();
        // To is compared as a JSON string, so both the addresses and their order must match: the
        // added one first, then the contact.
        Assert.Equal("[\"ap@harborview.example\",\"pat.gomez@harborview.example\"]", mail["To"].ToJsonString());
        Assert.StartsWith("Receipt for order 10231", (string)mail["Subject"]);
    }

    /// <summary>
    /// Fills the card page, opens the hosted page it gets and posts the card form as the page's web view would; returns
    /// the payment screen, the detail screen and the page's answer.
    /// </summary>
    private static async Task<(WebViewPaymentViewModel Page, OrderPaymentDetailViewModel Detail, string Answer)> HostedPageAsync(string expiry)
    {
        var (detail, card) = await PayWithAsync<OrderCardPaymentViewModel>("o2");
        (card.Amount, card.NameOnCard, card.BillingAddress, card.City, card.Zip) = ("30.00", "Robin Chen", "9 Maple St", "Riverton", "97003");
        // Pay stays disabled until a state is chosen, even with the other billing fields filled.
        Assert.False(card.PayCommand.CanExecute(null));
        card.StateDropdown.SelectedOption = "OR";
        // Paying navigates to the card payment route; its parameter holds the hosted page's
        // PaymentUrl.
        var hosted = await NavigatedAsync(card, () => card.PayCommand.ExecuteAsync(null));
        Assert.Equal(NavigationRoutes.OrderCardPayment, hosted.NavigationRoute);
        var page = await Open<WebViewPaymentViewModel>(hosted.Param);

        using var web = new HttpClient();
        // The hosted page shows the amount entered on the card page.
        Assert.Contains("Pay 30.00", await web.GetStringAsync(page.Param.PaymentUrl));
        // Posts the card form fields as the page's web view would; the expiry passed in decides
        // the outcome, with 12/39 approved and 01/20 refused as expired.
        var answer = await (await web.PostAsync(page.Param.PaymentUrl, new FormUrlEncodedContent(new Dictionary<string, string>
            { ["name"] = "Robin Chen", ["number"] = "4111 1111 1111 1111", ["expiry"] = expiry, ["cvv"] = "123" }))).Content.ReadAsStringAsync();
        return (page, detail, answer);
    }

    /// <summary>
    /// Takes the quoted value after "CallbackUrl:" in the page's answer and parses it as a JSON
    /// string literal to undo any escaping, then wraps it as {"CallbackUrl": ...}, the message
    /// HandleResponseCommand is given.
    /// </summary>
    private static string CallbackMessage(string answer)
        => Newtonsoft.Json.JsonConvert.SerializeObject(new { CallbackUrl = (string)JsonNode.Parse(Regex.Match(answer, "CallbackUrl:(\"[^\"]+\")").Groups[1].Value) });

    [Fact]
    public async Task CardPaidOnTheHostedPageIsRecordedOnceWithItsTransaction()
    {
        var (page, detail, answer) = await HostedPageAsync("12/39");
        Assert.Contains("Approved", answer);

        await page.HandleResponseCommand.ExecuteAsync(CallbackMessage(answer));
        await Until(() => detail.ItemsCollection.Any(t => t.Type == TransactionType.Card && t.Amount == "$30.00"));
        var id = detail.ItemsCollection.Single(t => t.Type == TransactionType.Card && t.Amount == "$30.00").Id;
        // Assert.Single on the id shows the payment was recorded once; hosted-page payments carry
        // a reference starting with "HT-".
        Assert.StartsWith("HT-", Assert.Single(await ServerPaymentsAsync(Seeded("o2")), p => p.Id == id).Reference);
    }

    [Fact]
    public async Task DeclinedCardRecordsNothingAndGoesBack()
    {
        var (page, detail, answer) = await HostedPageAsync("01/20");
        Assert.Contains("Card expired", answer);
        // Counts before the callback, so the test can show that the decline adds nothing on the
        // screen or on the server.
        var (before, onServer) = (detail.ItemsCollection.Count, (await ServerPaymentsAsync(Seeded("o2"))).Count);
        var routes = Routes(page);

        await page.HandleResponseCommand.ExecuteAsync(CallbackMessage(answer));

        // A declined card only navigates back.
        Assert.Equal([NavigationRoutes.Back], routes);
        Assert.Equal(before, detail.ItemsCollection.Count);
        Assert.Equal(onServer, (await ServerPaymentsAsync(Seeded("o2"))).Count);
    }

    [Fact]
    public async Task StoredCardChosenFromTheSavedCardsIsCharged()
    {
        var (detail, card) = await PayWithAsync<OrderCardPaymentViewModel>("o1");
        // The stored card is preselected and shown masked down to its last four digits.
        Assert.Equal("••••••••••••1111", card.CurrentSelectedCardItem.Number);
        // SelectCardCommand navigates to the saved-cards list; that list is opened with the
        // parameter it carries.
        var cards = await Open<OrderSelectCardViewModel>((await NavigatedAsync(card, () => card.SelectCardCommand.Execute(null))).Param);
        // The one saved card is already marked as selected.
        Assert.True(cards.ItemsCollection.Single().IsSelected);
        await cards.ItemSelectedCommand.ExecuteAsync(cards.ItemsCollection[0]);
        card.Amount = "15.00";

        await card.PayWithStoredCardCommand.ExecuteAsync(null);

        await Until(() => detail.ItemsCollection.Any(t => t.Type == TransactionType.Card && t.Amount == "$15.00"));
        var id = detail.ItemsCollection.Single(t => t.Type == TransactionType.Card && t.Amount == "$15.00").Id;
        // Stored-card payments carry a reference starting with "ST-".
        Assert.StartsWith("ST-", Assert.Single(await ServerPaymentsAsync(Seeded("o1")), p => p.Id == id).Reference);
    }

    [Fact]
    public async Task StoredCardsThatFailedToLoadAreFetchedAgain()
    {
        var order = await OrderOnDeviceAsync("o1");
        var stored = Resolve<Veltenex.Mobile.Core.Managers.CreditCards.ICreditCardsManager>();
        // Empties the order's cached cards, then fetches while the server is down, so the load
        // fails; opening the card page afterwards must fetch again to show the card.
        stored.ClearStoredCards(order);
        await WhileServerDownAsync(() => stored.FetchOrderStoredCards(order));

        var (_, card) = await PayWithAsync<OrderCardPaymentViewModel>("o1");

        Assert.Equal("••••••••••••1111", card.CurrentSelectedCardItem.Number);
    }

    [Fact]
    public async Task ScannedCheckIsDepositedAndRecordedWithItsNumber()
    {
        var (detail, check) = await PayWithAsync<OrderCheckPaymentViewModel>("o2");
        var scanner = await NavigatedAsync(check, () => check.ScanCheckCommand.ExecuteAsync(null));
        Assert.Equal(NavigationRoutes.ProcessCheck, scanner.NavigationRoute);

        // OrderCheckPaymentFragment starts the check scanner with the balance due; the camera hands over photos the test made.
        var intent = new Intent(Application.Context, typeof(ProcessCheckActivity));
        // The balance due is handed over as a double extra under BalanceDueKey.
        intent.PutExtra(ExtraId.BalanceDueKey, (double)check.Param.BalanceDue);
        Application.Context.StartActivity(intent);
        // Runs the main queue so the activity is created before it is looked up.
        RunMainQueue();
        var screen = (ProcessCheckActivity)ActivityThread.Current;
        // The front photo's text ends in the balance due with two decimals, and its third field,
        // 1042, is later shown as the check number; the back photo carries no text.
        foreach (var (side, text) in new[] { (Resource.Id.processCheckFrontButton, $"MICR:123456780;000123456789;1042;{check.Param.BalanceDue:0.00}"), (Resource.Id.processCheckBackButton, "") })
        {
            var photo = Path.Combine(Resolve<IPathUtility>().GetPath(DocumentPaths.Temp), $"photo{side}.png");
            // Writes a blank 64×32 PNG with the text appended after the image bytes as Latin-1.
            using (var image = new SKBitmap(64, 32)) File.WriteAllBytes(photo, [.. image.Encode(SKEncodedImageFormat.Png, 100).ToArray(), .. Encoding.Latin1.GetBytes(text)]);
            // Queues the photo for the file picker and clicks the side's button, then waits until
            // the picker has taken it so the next side does not receive the same photo.
            FilePicker.Queued.Enqueue(photo);
            screen.FindViewById(side).PerformClick();
            await Until(() => FilePicker.Queued.Count == 0);
        }
        var process = screen.FindViewById(Resource.Id.processCheckButton);
        // Process becomes enabled only after both sides have photos, and that may happen
        // asynchronously.
        await Until(() => process.Enabled);
        process.PerformClick();

        // Keeps running the main queue inside the wait so the activity can carry on until it
        // finishes.
        await Until(() => { RunMainQueue(); return screen.IsFinishing; });
        await Until(() => detail.ItemsCollection.Any(t => t.Type == TransactionType.ScanCheck && t.CheckInfo == "Check #1042"));
        // The deposit is recorded on the server as a ScannedCheck payment with 1042 as its number.
        Assert.Equal("ScannedCheck", Assert.Single(await ServerPaymentsAsync(Seeded("o2")), p => p.ChkCcNo == "1042").PayType);
    }

    /// <summary>
    /// The check-scanner screen: the two photos the test made (the front carries the text the stand-in reads), then Process.
    /// </summary>
    private static Task<CheckProcessResponse> ScanAsync(string frontText, double amount)
    {
        var paths = Resolve<IPathUtility>();
        // The front file holds text after a run of 64 dots, and that text is what the scan reads;
        // the back file is 100 bytes with no text.
        paths.CreateFile(Encoding.Latin1.GetBytes($"front photo {new string('.', 64)} {frontText}"),
            paths.GetAbsolutePath(DocumentPaths.PrivateDocuments, CheckFiles.CHECK_FRONT_FILENAME));
        paths.CreateFile(new byte[100], paths.GetAbsolutePath(DocumentPaths.PrivateDocuments, CheckFiles.CHECK_BACK_FILENAME));
        // ProcessCheck reads the two files just written and checks them against the amount.
        return Resolve<FTNIManager>().ProcessCheck(amount);
    }

    [Fact]
    public async Task UnreadableMismatchedOrAlreadyDepositedChecksAreRefusedWithTheirMessages()
    {
        var order = await OrderOnDeviceAsync("o6");
        // A scanning session for the order must be open before ProcessCheck is called.
        Assert.True(await Resolve<ICheckScannerFacade>().TryStartScanningSession(order, default));
        var before = (await ServerPaymentsAsync(order)).Count;

        // Runs in order: no MICR text asks for the back to be retaken, an amount of 9.99 against
        // 5.00 is a mismatch, a matching check passes with no error, and the same check sent again
        // is refused with the unknown-error title.
        foreach (var (front, title, resolution) in new (string, string, ErrorResolution?)[]
        {
            ("no micr line", ScannerStrings.BackCheckErrorTitle, ErrorResolution.RetakeBack),
            ("MICR:123456780;000555;77;9.99", ScannerStrings.MismatchAmountErrorTitle, ErrorResolution.Ok),
            ("MICR:123456780;000555;77;5.00", null, null),
            ("MICR:123456780;000555;77;5.00", ScannerStrings.UnknownErrorTitle, ErrorResolution.Ok),
        })
        {
            var response = await ScanAsync(front, 5.00);
            // The null-conditional gives (null, null) when a scan returns no error, which the
            // passing case expects.
            Assert.Equal((title, resolution), (response.FTNIError?.Description, response.FTNIError?.Resolution));
        }
        // The server's payment count is unchanged after all four scans.
        Assert.Equal(before, (await ServerPaymentsAsync(order)).Count);
        // Ends the session so later tests do not start with it open.
        Resolve<ICheckScannerFacade>().ResetSession();
    }
}
