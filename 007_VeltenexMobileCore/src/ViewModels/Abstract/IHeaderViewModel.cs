namespace Veltenex.Mobile.Core.ViewModels.Abstract;

/// <summary>
/// A page with a header (title and status).
/// </summary>
public interface IHeaderViewModel
{
}
