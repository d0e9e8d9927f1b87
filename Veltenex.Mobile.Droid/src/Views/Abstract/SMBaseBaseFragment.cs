using System.ComponentModel;
using System.Runtime.CompilerServices;
using AndroidX.Fragment.App;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Activities;

namespace Veltenex.Mobile.Droid.Views.Abstract;

/// <summary>
/// Root of every app screen: hands the navigation parameter to the view model, turns the view
/// model's navigation requests into OnNavigateRequested calls and places the next screens.
/// </summary>
public abstract class SMBaseBaseFragment<TViewModel> : BaseFragment<TViewModel>, INotifyPropertyChanged
    where TViewModel : class, INavigationViewModel
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Each route the view model raises comes here, on the UI thread; subclasses map routes to screens.
    /// </summary>
    protected virtual void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
    }

    protected void Navigate(object sender, NavigationArgs e)
    {
        Activity?.RunOnUiThread(() => OnNavigateRequested(e.NavigationRoute, e.Param));
    }

    /// <summary>
    /// Places the fragment in a container of the given manager (by default this fragment's own
    /// child manager) on top of the back stack.
    /// </summary>
    protected void NavigateToFragment(int containerId, Fragment fragment, object navigationParam = null, FragmentManager fragmentManager = null)
    {
        fragment.AddNavigationParam(navigationParam);
        (fragmentManager ?? ChildFragmentManager).BeginTransaction()
            .Add(containerId, fragment)
            .AddToBackStack(fragment.GetType().Name)
            .Commit();
    }

    /// <summary>
    /// Opens a full-screen closable screen over everything (the activity's top layer, above the item
    /// screens' container), on the activity's back stack.
    /// </summary>
    protected void NavigateToClosableFragment(Fragment fragment, object navigationParam = null)
    {
        fragment.AddNavigationParam(navigationParam);
        MainActivity.Instance.SupportFragmentManager.BeginTransaction()
            .Add(Resource.Id.dialogLayer, fragment)
            .AddToBackStack(fragment.GetType().Name)
            .Commit();
    }

    /// <summary>
    /// Sets the view model's IPageParameter&lt;T&gt;.Param from the navigation parameter, before
    /// InitializeAsync reads it.
    /// </summary>
    protected virtual void ResolveNavigationArguments()
    {
        var pageParameter = ViewModel.GetType().GetInterfaces()
            .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPageParameter<>));

        if (pageParameter != null && this.TryGetNavigationParam(pageParameter.GetGenericArguments()[0], out var param))
        {
            pageParameter.GetProperty(nameof(IPageParameter<object>.Param))!.SetValue(ViewModel, param);
        }
    }

    protected override void ViewModelCreated()
    {
        base.ViewModelCreated();
        ResolveNavigationArguments();
    }

    protected override void SubscribeForLayoutEvents()
    {
        base.SubscribeForLayoutEvents();
        ViewModel.NavigationEvent += Navigate;
    }

    protected override void UnsubscribeForLayoutEvents()
    {
        base.UnsubscribeForLayoutEvents();
        ViewModel.NavigationEvent -= Navigate;
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
