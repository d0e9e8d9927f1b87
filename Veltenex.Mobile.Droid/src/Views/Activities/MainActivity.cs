using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using Mobile.Core.Mvvm.Droid.Views.Abstract;
using Mobile.Core.Mvvm.Droid.Views.Activities;
using Veltenex.Mobile.Core.ViewModels.Login;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Fragments;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Settings;

namespace Veltenex.Mobile.Droid.Views.Activities;

/// <summary>
/// The one screen of the app. At start the splash view model prepares the database and the
/// session and says where to go: the dashboard with a stored session, else the login page. Login,
/// dashboard and settings fill the content frame; closable screens are added on top of it on the
/// back stack.
/// </summary>
[Activity(MainLauncher = true)]
public class MainActivity : BaseActivity<SplashViewModel>
{
    public static MainActivity Instance { get; private set; }

    protected override int LayoutResource => Resource.Layout.activity_main;

    public DashboardFragment GetDashboardFragmentFromBackStack() =>
        SupportFragmentManager.Fragments.OfType<DashboardFragment>().FirstOrDefault();

    public void OpenDashboard() => ShowRootScreen(new DashboardFragment());

    public void OpenLoginPage(bool showLoggedOutBanner)
    {
        var loginFragment = new LoginFragment();
        loginFragment.AddNavigationParam(showLoggedOutBanner);
        ShowRootScreen(loginFragment);
    }

    public void OpenSettingsPage()
    {
        SupportFragmentManager.BeginTransaction()
            .Add(Resource.Id.contentFrame, new SettingsFragment())
            .AddToBackStack(nameof(SettingsFragment))
            .Commit();
    }

    /// <summary>
    /// Back closes the drawer, else the top closable screen (through its view model), else the
    /// top screen of the activity or of the home tab; with nothing left the app closes.
    /// </summary>
    public override void GoBack()
    {
        if (GetDashboardFragmentFromBackStack()?.TryCloseDrawers() == true)
        {
            return;
        }

        if (SupportFragmentManager.Fragments.LastOrDefault() is IClosableFragment closableFragment)
        {
            closableFragment.ExecuteGoBackCommand();
        }
        else if (SupportFragmentManager.BackStackEntryCount > 0)
        {
            SupportFragmentManager.PopBackStackImmediate();
        }
        else if (this.GetHomeFragmentInstance()?.ChildFragmentManager is { BackStackEntryCount: > 0 } homeFragmentManager)
        {
            homeFragmentManager.PopBackStackImmediate();
        }
        else
        {
            base.GoBack();
        }
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        Instance = this;
        base.OnCreate(savedInstanceState);
    }

    protected override void OnViewModelCreated()
    {
        base.OnViewModelCreated();
        ViewModel.NavigationEvent += OnSplashNavigation;
    }

    private void OnSplashNavigation(object sender, NavigationArgs e) => RunOnUiThread(() =>
    {
        if (e.NavigationRoute == NavigationRoutes.Main)
        {
            OpenDashboard();
        }
        else if (e.NavigationRoute == NavigationRoutes.Login)
        {
            OpenLoginPage(false);
        }
    });

    private void ShowRootScreen(Fragment fragment)
    {
        while (SupportFragmentManager.BackStackEntryCount > 0)
        {
            SupportFragmentManager.PopBackStackImmediate();
        }

        SupportFragmentManager.BeginTransaction()
            .Replace(Resource.Id.contentFrame, fragment)
            .Commit();
    }
}
