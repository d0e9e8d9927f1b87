/*
 * Page view model contract: disposable binding context, activity flag, asynchronous setup.
 */
using Mobile.Core.Mvvm.Common.BindingContext;

namespace Mobile.Core.Mvvm.Common.ViewModels;

public interface IBasePageViewModel : IBindingContext, IDisposable
{
    bool IsActive { get; set; }

    Task InitializeAsync();
}
