/*
 * Runs the dashboard screen. It has a side drawer, a two-page ViewPager2 that cannot be swiped,
 * and a bottom navigation bar that switches pages. InitView builds these in a fixed order: the
 * drawer comes first because the side menu fragment and the pager adapter are both given it, and
 * the pager comes before the bottom bar, which selects page 0 on it. The home fragment instance is
 * taken from the adapter last. The reselect handler uses it to reset the home tab, pop the home
 * fragment's child back stack and scroll its list back to the top.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Widget;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid;
using Google.Android.Material.BottomNavigation;
using System;
using AndroidX.DrawerLayout.Widget;
using Google.Android.Material.Navigation;
using Google.Android.Material.Shape;
using Android.Graphics.Drawables;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Adapters.ViewPagers;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Activities;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home.Abstract;
using Mobile.Core.Mvvm.Droid.Extensions;

namespace Veltenex.Mobile.Droid.Views.Fragments.Dashboard
{
    public class DashboardFragment : SMBaseBaseFragment<DashboardViewModel>
    {
        private DrawerLayout drawerLayout;
        private DashboardPagerAdapter dashboardPagerAdapter;
        private NavigationView navigationView;
        private HomeFragment homeFragmentInstance;
        
        protected override int ResourceLayoutId => Resource.Layout.fragment_base_dashboard;

        public ViewPager2 ViewPager { get; private set; }
        public BottomNavigationView BottomNavigationView { get; private set; }

        /// <summary>
        /// Returns false when the drawer is closed, so the caller can handle the event itself.
        /// Otherwise it schedules the close and returns true at once, before the drawer has
        /// actually closed.
        /// </summary>
        public bool TryCloseDrawers()
        {
            if (!drawerLayout.IsOpen)
            {
                return false;
            }

            // The close is posted to run 100 ms later on the drawer's message queue rather than
            // being run immediately.
            drawerLayout.PostDelayed(() =>
            {
                drawerLayout.CloseDrawers();
            }, 100);

            return true;
        }

        protected override void InitView()
        {
            base.InitView();

            InitDrawerLayout();
            InitNavigationView();
            InitViewPager();
            InitBottomNavigationView();

            homeFragmentInstance = dashboardPagerAdapter.GetHomeFragmentInstance();
        }

        private void InitViewPager()
        {
            ViewPager = View.FindViewById<ViewPager2>(Resource.Id.fragment_dashboard_view_pager);
            // Swiping is turned off, so pages change only through the bottom navigation handlers.
            ViewPager.UserInputEnabled = false;

            dashboardPagerAdapter = new DashboardPagerAdapter(ChildFragmentManager, Lifecycle, drawerLayout);
            ViewPager.Adapter = dashboardPagerAdapter;
            // The offscreen limit equals the adapter's item count, so every page is kept alive
            // instead of being recreated as the user switches tabs.
            ViewPager.OffscreenPageLimit = dashboardPagerAdapter.ItemCount;
        }

        private void InitNavigationView()
        {
            // This dimension is used as the radius of the drawer background's top-right and
            // bottom-right corners.
            var cornerRadius = Resources.GetDimension(Resource.Dimension.homepage_menu_edit_icon_padding);
            navigationView = View.FindViewById<NavigationView>(Resource.Id.side_menu_nav_view);
            navigationView?.GetHeaderView(0).AddClickHandler(() =>
            {
                ViewModel.TriggerClicksCountCalculationCommand.Execute(null);
            }, 0);
            // The cast requires the NavigationView background to be a MaterialShapeDrawable. Its
            // shape model is rebuilt with rounded right-hand corners and assigned back.
            var materialShapeDrawable = (MaterialShapeDrawable)navigationView?.Background;
            materialShapeDrawable.ShapeAppearanceModel = materialShapeDrawable.ShapeAppearanceModel
                .ToBuilder()
                .SetTopRightCorner(CornerFamily.Rounded, cornerRadius)
                .SetBottomRightCorner(CornerFamily.Rounded, cornerRadius)
                .Build();
            
            // Tapping the side menu container closes all drawers.
            View.FindViewById<FrameLayout>(Resource.Id.fragment_dashboard_side_menu_layout).AddClickHandler(() =>
            {
                drawerLayout.CloseDrawers();
            }, 1000);
        }

        private void InitBottomNavigationView()
        {
            // Page 0 is selected before the bottom bar's handlers are attached, so this selection
            // does not go through them.
            ViewPager.SetCurrentItem(0, true);
            BottomNavigationView = View.FindViewById<BottomNavigationView>(Resource.Id.dashboard_bottom_navigation_view);
            // Clearing the tint list makes the icons draw with their own colours.
            BottomNavigationView.ItemIconTintList = null;
            BottomNavigationView.Menu.FindItem(Resource.Id.homepage_item)!.SetTitle(ViewModel.HomeTabItemTitle);
            BottomNavigationView.Menu.FindItem(Resource.Id.dashboard_invoices_item)!.SetTitle(ViewModel.PurchaseOrdersTabItemTitle);
            BottomNavigationView.ItemSelected += (sender, args) =>
            {
                // Menu ids map to pager positions: home is 0 and invoices is 1. Any other id is
                // ignored. The pager jumps straight to the page with no scroll animation.
                switch (args.Item.ItemId)
                {
                    case Resource.Id.homepage_item:
                        ViewPager.SetCurrentItem(0, false);
                        break;
                    case Resource.Id.dashboard_invoices_item:
                        ViewPager.SetCurrentItem(1, false);
                        break;
                }
            };

            // Reselecting home resets it: if inner tab 1 is showing it returns to the first tab,
            // then every child back stack entry is popped and the list is scrolled to the top.
            BottomNavigationView.ItemReselected += (sender, args) =>
            {
                if (args.Item.ItemId == Resource.Id.homepage_item)
                {
                    if (homeFragmentInstance.CurrentTab == 1)
                    {
                        homeFragmentInstance.SelectFirstTab();
                    }

                    ClearHomeChildFragmentManager();
                    ScrollToTop();
                }
            };
        }

        private void InitDrawerLayout()
        {
            drawerLayout = View.FindViewById<DrawerLayout>(Resource.Id.dashboard_drawer_layout);
            var sideMenuFragment = new SlideMenuFragment(drawerLayout);
            // The side menu fragment is placed in the drawer's container through this fragment's
            // child manager. Commit is asynchronous, so the fragment is attached later.
            ChildFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_dashboard_side_menu_layout, sideMenuFragment).Commit();
        }

        private void ClearHomeChildFragmentManager()
        {
            // The count is read once, and each immediate pop removes one entry synchronously. For
            // example, 3 entries means three pops, which leaves the stack empty.
            var childFragmentManagerBackStackCount = homeFragmentInstance.ChildFragmentManager.BackStackEntryCount;
            if (childFragmentManagerBackStackCount == 0)
            {
                return;
            }

            for (var i = 0; i < childFragmentManagerBackStackCount; i++)
            {
                homeFragmentInstance.ChildFragmentManager.PopBackStackImmediate();
            }
        }

        private static void ScrollToTop()
        {
            // This method is static, so it reaches the home fragment through
            // MainActivity.Instance. It scrolls only when the list is already offset from the top.
            var currentFragment = MainActivity.Instance.GetFirstHomeFragmentInstance();
            if (currentFragment.RecyclerView.ComputeVerticalScrollOffset() > 0)
            {
                currentFragment.RecyclerView.SmoothScrollToPosition(0);
            }
        }
    }
}
