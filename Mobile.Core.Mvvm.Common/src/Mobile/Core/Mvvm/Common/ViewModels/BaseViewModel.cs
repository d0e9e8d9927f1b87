/*
 * Base view model: LoadDataCommand wraps LoadDataAsync and hands it the command's cancellation
 * token, while InitializeAsync and Dispose(bool) are hooks that do nothing until overridden.
 */
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Bus;
using Mobile.Core.Mvvm.Common.Bindable;
using TinyIoC;

namespace Mobile.Core.Mvvm.Common.ViewModels;

// The constructor fills the [Inject] properties, so derived constructors can use them.
public abstract class BaseViewModel : BindableBase, IDisposable
{
    protected BaseViewModel()
    {
        TinyIoCContainer.Current.BuildUp(this);
        LoadDataCommand = new AsyncRelayCommand(LoadDataAsync);
    }

    [Inject]
    public BusManager BusManager { get; set; }

    public IAsyncRelayCommand LoadDataCommand { get; }

    public virtual Task InitializeAsync() => Task.CompletedTask;

    protected virtual Task LoadDataAsync(CancellationToken cancellationToken) => Task.CompletedTask;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool isDisposing)
    {
    }
}
