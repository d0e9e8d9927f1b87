using Veltenex.StubServer;
using Xunit;
using static Veltenex.Tests.Host.FromTheStartTests;

namespace Veltenex.Tests.Host;

// A card paid on the hosted payment page as a person does it through stubs/Host.
[Collection("Android main queue")]
public class PaymentsHostTests
{
    const string Login = "type company_edit_text 100\ntype email_edit_text TECH1\ntype password_input_layout dana123\ntap login_button\n";

    // Both pay buttons showed at once (the stored-card one still enabled after switching to manual entry) and the hosted
    // page opened below the payment pages.
    [Fact]
    public void CardPaidOnTheHostedPageIsRecordedOnce()
    {
        var (screens, server, _) = Run(Login + "tap homeFeedRecyclerView[1]\ntap action_items_recycler_view[6]\ntap order_payment__pay_button\n"
            + "tap enter_new_card_manually_button\ntype amount_input_layout\ntype amount_input_layout 30\ntype name_on_card_input_layout Pat Gomez\n"
            + "type billing_address_input_layout 220 Harbor View Dr\ntype city_input_layout Riverton\ntap state_edit_text\ntap popup[36]\n"
            + "type zip_input_layout 97005\ntap card_details_button\ntype number 4111 1111 1111 1111\ntype expiry 12/39\ntype cvv 123\ntap pay\n");

        Assert.DoesNotContain("pay_button", screens[8]);
        Assert.Contains("card_details_button Button \"Card details\" (disabled)", screens[8]);
        Assert.Contains("TextView \"Pay 30.00 to Northwind Service Co\"", screens[^4]);
        Assert.DoesNotContain("name_on_card_input_layout", screens[^4]);
        Assert.Contains("toast \"Payment added\"", screens[^1]);
        var payment = Assert.Single(Store.Objs(server.Order(Store.Tag("o1"))["Payments"]));
        Assert.Equal(("Credit", 30m), (Store.S(payment, "PayType"), (decimal)payment["Amount"]));
        Assert.StartsWith("HT-", Store.S(payment, "Reference"));
    }

    // Leaving the amount field wrote "123,456.78" back through the field's own 9-character limit, which cut it to "123,456.7".
    [Fact]
    public void CardAmountWithSixWholeDigitsKeepsItsCentsWhenTheFieldIsLeft()
    {
        var (screens, _, _) = Run(Login + "tap homeFeedRecyclerView[1]\ntap action_items_recycler_view[6]\ntap order_payment__pay_button\n"
            + "tap enter_new_card_manually_button\ntype amount_input_layout\ntype amount_input_layout 123456.78\ntype name_on_card_input_layout Pat Gomez\n");

        Assert.Contains("amount_input_layout TextInputLayout \"123,456.78\"", screens[^1]);
    }
}
