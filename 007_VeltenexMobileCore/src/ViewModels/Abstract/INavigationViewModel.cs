using Mobile.Core.Mvvm.Common.ViewModels;
using Veltenex.Mobile.Core.ViewModels.Navigation;

namespace Veltenex.Mobile.Core.ViewModels.Abstract;

/// <summary>
/// A view model that asks its screen to navigate, and that the screen can ask to go back.
/// </summary>
public interface INavigationViewModel : IBasePageViewModel
{
    event EventHandler<NavigationArgs> NavigationEvent;

    RelayCommand GoBackCommand { get; }
}
