/*
 * Feed view model over an observable list of item view models. Any change to the list raises
 * IsEmpty and IsNotEmpty again. A tapped item runs ItemSelectedCommand, which waits ClickDelayMs
 * and then calls OnItemSelectedAsync, by default the item's own SelectAsync.
 */
using System.Collections.Specialized;
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Mvvm.Common.Collections;

namespace Mobile.Core.Mvvm.Common.ViewModels;

public abstract class FeedViewModel<TItem> : PageViewModel
    where TItem : FeedItemViewModel
{
    protected FeedViewModel()
    {
        // ItemsCollection already exists here because property initializers run before constructor
        // bodies.
        ItemsCollection.CollectionChanged += OnItemsCollectionChanged;
        ItemSelectedCommand = new AsyncRelayCommand<TItem>(SelectItemAsync);
    }

    public ObservableRangeCollection<TItem> ItemsCollection { get; } = new();

    public IAsyncRelayCommand<TItem> ItemSelectedCommand { get; }

    public bool IsEmpty => ItemsCollection.Count == 0;

    public bool IsNotEmpty => !IsEmpty;

    // A selection is handled this many milliseconds after the tap, once the row's touch feedback has shown.
    public virtual int ClickDelayMs { get; protected set; } = 300;

    protected virtual Task OnItemSelectedAsync(TItem item) => item.SelectAsync();

    protected virtual void OnItemsCollectionChanged()
    {
        OnPropertyChanged(nameof(IsEmpty));
        OnPropertyChanged(nameof(IsNotEmpty));
    }

    private async Task SelectItemAsync(TItem item)
    {
        // A null item from the view is ignored, without any delay.
        if (item == null)
        {
            return;
        }

        await Task.Delay(ClickDelayMs);
        await OnItemSelectedAsync(item);
    }

    private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => OnItemsCollectionChanged();

    protected override void Dispose(bool isDisposing)
    {
        if (isDisposing)
        {
            // Detaching stops the collection from calling back into a disposed view model.
            ItemsCollection.CollectionChanged -= OnItemsCollectionChanged;
        }

        base.Dispose(isDisposing);
    }
}
