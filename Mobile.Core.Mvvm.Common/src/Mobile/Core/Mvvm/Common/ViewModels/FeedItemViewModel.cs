using Mobile.Core.Mvvm.Common.Bindable;

namespace Mobile.Core.Mvvm.Common.ViewModels;

// A row of a feed; unlike page view models it does not fill its [Inject] properties itself.
public class FeedItemViewModel : BindableBase
{
    protected internal virtual Task SelectAsync() => Task.CompletedTask;
}
