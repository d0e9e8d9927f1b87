/*
 * Gives ViewPager2 two fixed pages: position 0 gets the home fragment and any other position gets
 * the purchase orders fragment, each built with the drawer layout.
 */
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager2.Adapter;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;

namespace Veltenex.Mobile.Droid.Adapters.ViewPagers;

/// <summary>
/// The dashboard's pages: 0 home, 1 purchase orders. Each page is made once and kept.
/// </summary>
public class DashboardPagerAdapter(FragmentManager fragmentManager, Lifecycle lifecycle, DrawerLayout drawerLayout)
    : FragmentStateAdapter(fragmentManager, lifecycle)
{
    private HomeFragment homeFragment;
    private PurchaseOrdersFragment purchaseOrdersFragment;

    public override int ItemCount => 2;

    public override Fragment CreateFragment(int position) =>
        position == 0 ? GetHomeFragmentInstance() : GetPurchaseOrdersFragmentInstance();

    /// <summary>
    /// The ??= keeps the first instance, so CreateFragment and outside callers share the same
    /// fragment even if ViewPager2 asks for the page again.
    /// </summary>
    public HomeFragment GetHomeFragmentInstance() => homeFragment ??= new HomeFragment(drawerLayout);

    public PurchaseOrdersFragment GetPurchaseOrdersFragmentInstance() => purchaseOrdersFragment ??= new PurchaseOrdersFragment(drawerLayout);
}
