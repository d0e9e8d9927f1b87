using System.Collections.Specialized;
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Mvvm.Common.Collections;

namespace Mobile.Core.Mvvm.Common.ViewModels;

public abstract class FeedViewModel<TItem> : PageViewModel
    where TItem : FeedItemViewModel
{
    private DateTime lastSelection = DateTime.MinValue;

    protected FeedViewModel()
    {
        ItemsCollection.CollectionChanged += OnItemsCollectionChanged;
        ItemSelectedCommand = new AsyncRelayCommand<TItem>(SelectItemAsync);
    }

    public ObservableRangeCollection<TItem> ItemsCollection { get; } = new();

    public IAsyncRelayCommand<TItem> ItemSelectedCommand { get; }

    public bool IsEmpty => ItemsCollection.Count == 0;

    public bool IsNotEmpty => !IsEmpty;

    // A selection within this many milliseconds of the previous one is ignored.
    public virtual int ClickDelayMs { get; protected set; } = 500;

    protected virtual Task OnItemSelectedAsync(TItem item) => item.SelectAsync();

    protected virtual void OnItemsCollectionChanged()
    {
        OnPropertyChanged(nameof(IsEmpty));
        OnPropertyChanged(nameof(IsNotEmpty));
    }

    private Task SelectItemAsync(TItem item)
    {
        var now = DateTime.UtcNow;
        if (item == null || (now - lastSelection).TotalMilliseconds < ClickDelayMs)
        {
            return Task.CompletedTask;
        }

        lastSelection = now;
        return OnItemSelectedAsync(item);
    }

    private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => OnItemsCollectionChanged();

    protected override void Dispose(bool isDisposing)
    {
        if (isDisposing)
        {
            ItemsCollection.CollectionChanged -= OnItemsCollectionChanged;
        }

        base.Dispose(isDisposing);
    }
}
