using Xunit;
using static Veltenex.Tests.Host.FromTheStartTests;

namespace Veltenex.Tests.Host;

// What the work list and an appointment show as a person uses them through stubs/Host.
[Collection("Android main queue")]
public class WorkListHostTests
{
    const string Login = "type company_edit_text 100\ntype email_edit_text TECH1\ntype password_input_layout dana123\ntap login_button\n";

    // The dialer and the maps app are the result of the row's Call and Directions (the kebab's sheet crashed on a null icon).
    [Fact]
    public void RowKebabCallsTheContactAndOpensDirections()
    {
        var (screens, _, _) = Run(Login + "tap homeFeedRecyclerView[1]/moreImageButton\ntap menuItemTextView\ntap homeFeedRecyclerView[1]/moreImageButton\ntap menuItemTextView#2\n");
        Assert.Contains("menuItemTextView TextView \"Call (Pat Gomez)\"", screens[^4]);
        Assert.Contains("intent android.intent.action.DIAL tel:5035550124", screens[^3]);
        Assert.Contains("open http://maps.google.com/?daddr=220+Harbor+View+Dr%0ARiverton%2C+OR+97005", screens[^1]);
    }

    // A fresh device reports the phone number's missing culture region once; crash reporting was never started (its
    // client null), so the details stayed empty. The details cover the home toolbar and tabs.
    [Fact]
    public void AppointmentOpensWithItsDetailsOverTheHomeTabs()
    {
        var details = Run(Login + "tap homeTabLayout[1]\ntap homeFeedRecyclerView[0]\n").Screens[^1];
        Assert.Contains("appointmentTitleTextView TextView \"Site meeting\"", details);
        Assert.Contains("contactPhoneTextView TextView \"503-555-0188\"", details);
        Assert.Contains("attendeesCountTextView TextView \"2 Participants\"", details);
        Assert.DoesNotContain("homeTabLayout", details);
    }
}
