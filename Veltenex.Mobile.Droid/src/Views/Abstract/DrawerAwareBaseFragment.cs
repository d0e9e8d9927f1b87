/*
 * Wires this fragment's toolbar to a navigation drawer and decides when that drawer may be opened.
 * InitView creates an ActionBarDrawerToggle, then adds back-stack listeners on the child fragment
 * manager and on the main activity's manager, plus an item-selected handler on the dashboard's
 * bottom navigation bar. Navigating forward locks the drawer closed, and an emptied back stack or
 * a tab switch can unlock it. OnViewCreated, OnConfigurationChanged and OnOptionsItemSelected use
 * the toggle without a null check, so InitView must have run first.
 */
using System;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.Navigation;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Views.Activities;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard;

namespace Veltenex.Mobile.Droid.Views.Abstract
{
    public abstract class DrawerAwareBaseFragment<TViewModel> : SMBaseBaseFragment<TViewModel>
        where TViewModel : class, INavigationViewModel
    {
        /// <summary>
        /// Supplied by the derived class's constructor; every lock-mode change in this class goes
        /// through it.
        /// </summary>
        private readonly DrawerLayout drawerLayout;

        private ActionBarDrawerToggle actionBarDrawerToggle;

        private NavigationBarView bottomNavigationView;

        /// <summary>
        /// Kept in a field so OnDestroyView can unsubscribe the same delegate instance, because a
        /// new lambda would not match it.
        /// </summary>
        private EventHandler<NavigationBarView.ItemSelectedEventArgs> bottomNavigationItemSelectedHandler;

        protected DrawerAwareBaseFragment(DrawerLayout drawerLayout)
        {
            this.drawerLayout = drawerLayout;
        }

        protected override int ToolbarId => Resource.Id.toolbar;

        protected override bool HasOptionsMenu => false;

        protected override bool ShowTitleOnToolbar => false;
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toggle opens or closes the drawer when the toolbar's drawer indicator is tapped
            // and returns true, so the base handler is skipped for that item.
            if (this.actionBarDrawerToggle.OnOptionsItemSelected(item))
            {
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Syncs again once the view exists so the indicator matches the drawer's current open
            // or closed state.
            this.actionBarDrawerToggle.SyncState();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            this.actionBarDrawerToggle.OnConfigurationChanged(newConfig);
        }

        public override void OnDestroyView()
        {
            // Both fields stay null when no dashboard bottom bar was found, so there may be
            // nothing to detach.
            if (this.bottomNavigationView != null && this.bottomNavigationItemSelectedHandler != null)
            {
                this.bottomNavigationView.ItemSelected -= this.bottomNavigationItemSelectedHandler;
            }

            this.bottomNavigationView = null;
            this.bottomNavigationItemSelectedHandler = null;
            base.OnDestroyView();
        }

        protected override void InitView()
        {
            base.InitView();

            this.InitDrawerLayout();

            this.SubscribeToBackStackChanged();

            this.SubscribeToBottomNavigationViewItemSelected();
        }

        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            base.OnNavigateRequested(navigationRoute, navigationParam);

            // A pushed screen locks the drawer closed so it cannot be swiped open over it; the
            // back-stack listeners unlock it again once the stack is empty.
            this.drawerLayout.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
        }

        private void InitDrawerLayout()
        {
            this.actionBarDrawerToggle = new ActionBarDrawerToggle(this.Activity,
                this.drawerLayout,
                this.Toolbar,
                Resource.String.navigation_drawer_open,
                Resource.String.navigation_drawer_close);
            
            this.actionBarDrawerToggle.DrawerIndicatorEnabled = true;
            this.actionBarDrawerToggle.SyncState();
            
            // As a drawer listener the toggle updates its indicator while the drawer slides open
            // or closed.
            this.drawerLayout.AddDrawerListener(this.actionBarDrawerToggle);
        }

        private void SubscribeToBackStackChanged()
        {
            this.SubscribeToHomeTabBackStackChanged();
            this.SubscribeToPurchaseOrderTabBackStackChanged();
        }

        private void SubscribeToHomeTabBackStackChanged()
        {
            this.ChildFragmentManager.BackStackChanged += (sender, args) =>
            {
                // A count of zero means the child stack has returned to its root screen.
                if (this.ChildFragmentManager.BackStackEntryCount == 0)
                {
                    this.drawerLayout.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);
                }
            };
        }

        private void SubscribeToPurchaseOrderTabBackStackChanged()
        {
            // Listens on the activity-level manager, so emptying that stack also unlocks the
            // drawer.
            MainActivity.Instance.SupportFragmentManager.BackStackChanged += (sender, args) =>
            {
                if (MainActivity.Instance.SupportFragmentManager.BackStackEntryCount == 0)
                {
                    this.drawerLayout.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);
                }
            };
        }

        private void SubscribeToBottomNavigationViewItemSelected()
        {
            DashboardFragment dashboardFragment = MainActivity.Instance.GetDashboardFragmentFromBackStack();

            // With no dashboard or no bottom bar, nothing is subscribed and both fields stay null.
            if (dashboardFragment?.BottomNavigationView == null)
            {
                return;
            }

            this.bottomNavigationView = dashboardFragment.BottomNavigationView;
            this.bottomNavigationItemSelectedHandler = (sender, args) =>
            {
                switch (args.Item.ItemId)
                {
                    case Resource.Id.menu_nav_purchase_order:
                    {
                        // The lock follows this fragment's child stack, e.g. 0 entries unlocks the
                        // drawer and 2 entries keeps it locked closed.
                        int backStackEntryCount = this.ChildFragmentManager.BackStackEntryCount;
                        this.drawerLayout.SetDrawerLockMode(backStackEntryCount == 0
                            ? DrawerLayout.LockModeUnlocked
                            : DrawerLayout.LockModeLockedClosed);
                        break;
                    }
                    
                    case Resource.Id.menu_nav_other:
                    {
                        // This tab unlocks the drawer whatever the child stack holds; other item
                        // ids leave the lock mode unchanged.
                        this.drawerLayout.SetDrawerLockMode(DrawerLayout.LockModeUnlocked);
                        break;
                    }
                }
            };
            this.bottomNavigationView.ItemSelected += this.bottomNavigationItemSelectedHandler;
        }
    }
}
