/*
 * Builds the home tab's pages on first request and caches each in an array sized by the layout, so
 * asking twice for a position returns the same fragment instance.
 */
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager2.Adapter;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home.Abstract;

namespace Veltenex.Mobile.Droid.Adapters.ViewPagers;

/// <summary>
/// The home tab's pages: "My work" and "Appointments" for the separate layout, one combined list
/// for the combined layout.
/// </summary>
public class HomePagerAdapter(FragmentManager fragmentManager, Lifecycle lifecycle, HomeLayoutType layoutType)
    : FragmentStateAdapter(fragmentManager, lifecycle)
{
    /// <summary>
    /// Combined gets one slot and any other layout two; each slot stays null until its page is
    /// created.
    /// </summary>
    private readonly Fragment[] pages = new Fragment[layoutType == HomeLayoutType.Combined ? 1 : 2];

    public override int ItemCount => pages.Length;

    /// <summary>
    /// Any position other than 0 yields the appointments page.
    /// </summary>
    public override Fragment CreateFragment(int position) => pages[position] ??= position switch
    {
        0 when pages.Length == 1 => new CombinedLayoutHomeFragment(),
        0 => new PendingsFragment(),
        _ => new AppointmentsFragment()
    };

    /// <summary>
    /// Returns the cached first page, creating it if needed.
    /// </summary>
    public IHomeFeedBaseFragment GetFirstHomeFragmentInstance() => (IHomeFeedBaseFragment)CreateFragment(0);
}
