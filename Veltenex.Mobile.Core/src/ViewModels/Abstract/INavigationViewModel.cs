// A view model that asks its screen to navigate, and that the screen can ask to go back.
using Mobile.Core.Mvvm.Common.ViewModels;
using Veltenex.Mobile.Core.ViewModels.Navigation;

namespace Veltenex.Mobile.Core.ViewModels.Abstract;

public interface INavigationViewModel : IBasePageViewModel
{
    event EventHandler<NavigationArgs> NavigationEvent;

    RelayCommand GoBackCommand { get; }
}
