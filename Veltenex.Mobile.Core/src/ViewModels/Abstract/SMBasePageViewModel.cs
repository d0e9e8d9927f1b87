/*
 * Page-level counterpart of the feed base. It raises NavigationEvent with a route or a route plus
 * parameter for a subscriber to act on, and sends Back from an overridable GoBack. It drops
 * BusManager subscriptions when disposed and routes property notices through the main thread.
 */
using System.ComponentModel;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Bus;
using Mobile.Core.Mvvm.Common.Bindable;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.ViewModels;
using Veltenex.Mobile.Core.ViewModels.Navigation;

namespace Veltenex.Mobile.Core.ViewModels.Abstract;

public abstract class SMBasePageViewModel : PageViewModel, INavigationViewModel
{
    public event EventHandler<NavigationArgs>? NavigationEvent;

    public SMBasePageViewModel()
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
            // Bus subscriptions made by this instance are removed only when it is disposed
            // explicitly.
            BusManager.UnsubscribeAll(this);
        }
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // Off the main thread the notice is posted, so listeners may see it after the setter
        // returns.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            base.OnPropertyChanged(e);
        });
    }

    protected override void OnPropertyChanging(PropertyChangingEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // Changing notices are routed the same way.
            base.OnPropertyChanging(e);
        });
    }
}
