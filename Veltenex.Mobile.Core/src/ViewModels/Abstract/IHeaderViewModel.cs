// A page with a header (title and status).
namespace Veltenex.Mobile.Core.ViewModels.Abstract;

public interface IHeaderViewModel
{
}
