/*
 * Base for fragments closed from a toolbar close icon instead of a back arrow, with no title and
 * no options menu. Both the toolbar button and a PreviousPage navigation request hide the keyboard
 * and then run a delayed step. The button runs the view model's GoBackCommand, while the
 * navigation request pops a fragment back stack directly.
 */
using System;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Activities;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;
using AndroidX.AppCompat.Widget;
using AndroidX.Transitions;
using Mobile.Core.Mvvm.Droid.Views.Abstract;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Droid.Views.Abstract
{
    public abstract class SMBaseClosableFragment<TViewModel> : SMBaseBaseFragment<TViewModel>, IClosableFragment
        where TViewModel : class, INavigationViewModel
    {
        #region Base Override

        protected override int ToolbarId => Resource.Id.toolbar;

        protected override bool HasOptionsMenu => false;

        protected override bool ShowTitleOnToolbar => false;

        protected override bool ShowBackButtonOnToolbar => true;

        protected override int ToolbarBackButtonResId => Resource.Drawable.close;

        #endregion

        #region Public Methods

        public virtual void ExecuteGoBackCommand()
        {
            // Returns without effect when the view or the view model is null, since the post below
            // needs the view and the command needs the view model.
            if (View == null
                || ViewModel == null)
                return;

            // Avoid crash Accessbility
            HiddenKeyboard(View);

            // TimeSpan.Milliseconds is only the milliseconds component, so this gives 100; a span
            // of 1500 ms would give 500.
            View.PostDelayed(new Java.Lang.Runnable(() => ViewModel.GoBackCommand.Execute(null)),
                             TimeSpan.FromMilliseconds(100).Milliseconds);
        }

        #endregion

        #region Base Override

        protected override void OnToolbarNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            ExecuteGoBackCommand();
        }

        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            // The base handling runs first; this class adds only the PreviousPage case.
            base.OnNavigateRequested(navigationRoute, navigationParam);

            if (navigationRoute == NavigationRoutes.PreviousPage)
                GoBack();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Expects a live View, as it posts on it without a null check. The activity's back stack
        /// is popped first, and the home fragment's child back stack is popped only when the
        /// activity's stack is empty. When both are empty, nothing happens.
        /// </summary>
        protected void GoBack()
        {
            // Avoid crash on Accessbility
            HiddenKeyboard(View);

            View.PostDelayed(new Java.Lang.Runnable(() =>
            {
                if (MainActivity.Instance.SupportFragmentManager.BackStackEntryCount > 0)
                {
                    MainActivity.Instance.SupportFragmentManager.PopBackStackImmediate();
                }
                else
                {
                    // If it is Home item (leaf) processing the back button
                    HomeFragment homeFragment = MainActivity.Instance.GetHomeFragmentInstance();

                    // Try to remove from backstack
                    if (homeFragment.ChildFragmentManager.BackStackEntryCount > 0)
                    {
                        homeFragment.ChildFragmentManager.PopBackStackImmediate();
                    }
                }
            }), TimeSpan.FromMilliseconds(100).Milliseconds);
        }

        #endregion
    }
}
