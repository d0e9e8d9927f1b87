// A page of the home screen that the work list coordinator refreshes.
namespace Veltenex.Mobile.Core.ViewModels.Dashboard.Home;

public interface IHomeSubPage
{
    Task Update();
}
