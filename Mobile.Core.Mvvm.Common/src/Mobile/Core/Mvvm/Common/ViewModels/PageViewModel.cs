namespace Mobile.Core.Mvvm.Common.ViewModels;

public abstract class PageViewModel : BaseViewModel, IBasePageViewModel
{
    // True while the page is started (between OnStart and OnStop).
    public bool IsActive { get; set; }
}
