/*
 * Drives the dashboard's slide-out menu with three items: about, settings and log out. InitView
 * finds each item's text view, gives it an icon and a click handler; DoBind fills the labels from
 * the view model. A click runs the matching view model command through
 * ExecuteCommandFromDrawerMenuItem, which closes the drawer first and runs the command after a
 * short delay. Navigation requests that come back are handled by opening the login or settings
 * page on the main activity.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.DrawerLayout.Widget;
using Java.Lang;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Activities;
using Action = System.Action;
using Object = Java.Lang.Object;
using Application = Android.App.Application;
using TimeSpan = System.TimeSpan;

namespace Veltenex.Mobile.Droid.Views.Fragments.Dashboard;

public class SlideMenuFragment : SMBaseBaseFragment<MenuViewModel>
{
    private readonly DrawerLayout drawerLayout;

    private ImageView aboutMenuItemImageView;
    private TextView aboutMenuItemTextView;
    
    private ImageView ssettingsMenuItemImageView;
    private TextView settingsMenuItemTextView;
    
    private ImageView logOutMenuItemImageView;
    private TextView logOutMenuItemTextView;
    
    public SlideMenuFragment() { }
    
    /// <summary>
    /// The drawer is passed in, and each menu click calls CloseDrawers and PostDelayed on it; with
    /// the parameterless constructor it stays null and the drawer is looked up among the view's parents.
    /// </summary>
    public SlideMenuFragment(DrawerLayout drawerLayout)
    {
        this.drawerLayout = drawerLayout;
    }

    protected override int ResourceLayoutId => Resource.Layout.layout_fragment_slide_menu;

    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        // Only Login and Settings are handled here; any other route throws
        // ArgumentOutOfRangeException, so a new route sent by this view model needs its own case.
        switch (navigationRoute)
        {
            case NavigationRoutes.Login:
                MainActivity.Instance.OpenLoginPage(false);
                break;
            
            case NavigationRoutes.Settings:
                MainActivity.Instance.OpenSettingsPage();
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(navigationRoute), navigationRoute, null);
        }
    }
    
    protected override void InitView()
    {
        base.InitView();

        InitNavigationView();
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<MenuViewModel>, MenuViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        bindingSet.Bind(aboutMenuItemTextView)
            .For(v => v.Text)
            .To(vm => vm.AboutString);
        
        bindingSet.Bind(settingsMenuItemTextView)
            .For(v => v.Text)
            .To(vm => vm.SettingsString);
        
        bindingSet.Bind(logOutMenuItemTextView)
            .For(v => v.Text)
            .To(vm => vm.LogoutString);
    }
    
    private void InitNavigationView()
    {
        var aboutConstraintLayout = View.FindViewById<ConstraintLayout>(Resource.Id.layout_fragment_slider__about);
        // All three rows share the same child id, so each text view is searched inside its own row
        // layout.
        aboutMenuItemTextView = aboutConstraintLayout.FindViewById<TextView>(Resource.Id.layout_slider_menu_item__text_view);
        // The icon goes on the left of the text; the zeros mean no drawable on top, right and
        // bottom.
        aboutMenuItemTextView.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_info, 0, 0, 0);
        aboutMenuItemTextView.AddClickHandler(ExecuteAboutCommand);
            
        var settingConstraintLayout = View.FindViewById<ConstraintLayout>(Resource.Id.layout_fragment_slider__settings);
        settingsMenuItemTextView = settingConstraintLayout.FindViewById<TextView>(Resource.Id.layout_slider_menu_item__text_view);
        settingsMenuItemTextView.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_settings, 0, 0, 0);
        settingsMenuItemTextView.AddClickHandler(ExecuteSettingsCommand);
            
        var logOutConstraintLayout = View.FindViewById<ConstraintLayout>(Resource.Id.layout_fragment_slider__logout);
        logOutMenuItemTextView = logOutConstraintLayout.FindViewById<TextView>(Resource.Id.layout_slider_menu_item__text_view);
        logOutMenuItemTextView.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_exit, 0, 0, 0);
        logOutMenuItemTextView.AddClickHandler(ExecuteLogoutCommand);
    }

    private void ExecuteAboutCommand()
    {
        ExecuteCommandFromDrawerMenuItem(ViewModel.AboutCommand);
    }
    
    private void ExecuteSettingsCommand()
    {
        ExecuteCommandFromDrawerMenuItem(ViewModel.SettingsCommand);
    }
    
    private void ExecuteLogoutCommand()
    {
        ExecuteCommandFromDrawerMenuItem(ViewModel.LogoutCommand);
    }

    private void ExecuteCommandFromDrawerMenuItem(System.Windows.Input.ICommand commandToExecute)
    {
        // The drawer given to the constructor is used first; otherwise the view's parents are
        // searched. With no drawer found, the command runs at once with no delay.
        var drawer = drawerLayout ?? FindParentDrawerLayout();
        if (drawer == null)
        {
            commandToExecute.Execute(null);
            return;
        }

        // The drawer starts closing before the command runs; the command is then posted to run
        // later on the drawer's message queue.
        drawer.CloseDrawers();

        // TimeSpan.Milliseconds is the 0 to 999 part of the span, so 250 ms yields 250 here; a
        // span of one second or more would pass only its remainder, for example 1250 ms gives 250.
        drawer.PostDelayed(new Runnable(() =>
        {
            commandToExecute.Execute(null);
        }), TimeSpan.FromMilliseconds(250).Milliseconds);
    }

    private DrawerLayout FindParentDrawerLayout()
    {
        // Walks up through the parent links; reaching the root or a parent that is not a View ends
        // the walk with null, as does a null View, so the method returns null when no DrawerLayout
        // encloses this view.
        var parent = View?.Parent;
        while (parent != null && parent is not DrawerLayout)
            parent = (parent as View)?.Parent;
        return parent as DrawerLayout;
    }
}
