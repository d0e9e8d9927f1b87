/*
 * Base for feed view models that ask for navigation by raising NavigationEvent with a route and an
 * optional parameter. Whoever subscribes carries out the navigation. GoBack sends the Back route
 * and can be overridden. Disposing unsubscribes the instance from BusManager, and property change
 * notices go through the main thread so bound views are updated there.
 */
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Bus;
using Mobile.Core.Mvvm.Common.Bindable;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.ViewModels;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using System.ComponentModel;

namespace Veltenex.Mobile.Core.ViewModels.Abstract;

public abstract class SMBaseFeedViewModel<TItem> : FeedViewModel<TItem>, INavigationViewModel
    where TItem : SMFeedItemViewModel
{
    public event EventHandler<NavigationArgs>? NavigationEvent;

    protected SMBaseFeedViewModel()
    {
        GoBackCommand = new RelayCommand(GoBack);
    }

    public RelayCommand GoBackCommand { get; }

    protected void NavigateTo(NavigationRoutes route)
    {
        NavigationEvent?.Invoke(this, new NavigationArgs(route));
    }

    protected void NavigateTo<TParam>(TParam navigationParam, NavigationRoutes route)
    {
        NavigationEvent?.Invoke(this, new NavigationArgs(navigationParam, route));
    }

    protected virtual void GoBack()
    {
        NavigationEvent?.Invoke(this, new NavigationArgs(NavigationRoutes.Back));
    }

    protected override void Dispose(bool isDisposing)
    {
        base.Dispose(isDisposing);

        if (isDisposing)
        {
            // This runs only on explicit disposal, after the base cleanup.
            BusManager.UnsubscribeAll(this);
        }
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // When this is raised from a background thread, the notice is posted and can arrive after
        // the setter has returned.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            base.OnPropertyChanged(e);
        });
    }

    protected override void OnPropertyChanging(PropertyChangingEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Changing notices take the same main-thread route as changed notices.
            base.OnPropertyChanging(e);
        });
    }
}
