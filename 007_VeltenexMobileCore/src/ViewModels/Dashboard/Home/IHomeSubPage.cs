namespace Veltenex.Mobile.Core.ViewModels.Dashboard.Home;

/// <summary>
/// A page of the home screen that the work list coordinator refreshes.
/// </summary>
public interface IHomeSubPage
{
    Task Update();
}
