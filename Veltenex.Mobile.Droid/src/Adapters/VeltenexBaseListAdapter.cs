/*
 * Items is the only source of rows. Its setter moves the CollectionChanged subscription from the
 * old sequence to the new one, and any change, of whatever kind, triggers a full
 * NotifyDataSetChanged rather than item-level updates. Binding rewires a recycled holder for its
 * new item while its layout events are unsubscribed.
 */
using System.Collections.Specialized;
using System.Windows.Input;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Mvvm.Common.BindingContext;
using Mobile.Core.Mvvm.Droid.Collections;

namespace Veltenex.Mobile.Droid.Adapters;

/// <summary>
/// Base of the app's lists: shows Items (following their collection changes), gives each holder
/// its item as view model and runs SelectionChangedCommand / LongClickCommand with the item.
/// </summary>
public abstract class VeltenexBaseListAdapter<T> : RecyclerView.Adapter
{
    private IEnumerable<T> items;

    protected VeltenexBaseListAdapter(IEnumerable<T> items = null)
    {
        Items = items;
    }

    public IEnumerable<T> Items
    {
        get => items;
        set
        {
            // Unsubscribing from the old collection stops it from calling into this adapter after
            // it has been replaced.
            if (items is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= OnItemsChanged;
            }

            items = value;

            if (items is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += OnItemsChanged;
            }

            NotifyDataSetChanged();
        }
    }

    public ICommand SelectionChangedCommand { get; set; }

    public ICommand LongClickCommand { get; set; }

    /// <summary>
    /// Count() may enumerate the whole sequence; a null Items gives zero rows.
    /// </summary>
    public override int ItemCount => items?.Count() ?? 0;

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        if (holder is not IBaseMvvmViewHolder mvvmHolder)
        {
            return;
        }

        mvvmHolder.UnsubscribeForLayoutEvents();
        // The cast throws if an item is not an IBindingContext.
        mvvmHolder.BindingContext = (IBindingContext)Items.ElementAt(position);
        mvvmHolder.BindingContextChanged();
        // The callbacks read SelectionChangedCommand and LongClickCommand at tap time, so commands
        // assigned after binding still apply.
        mvvmHolder.ClickAction = item => Execute(SelectionChangedCommand, item);
        mvvmHolder.LongClickAction = item => Execute(LongClickCommand, item);
        mvvmHolder.SubscribeForLayoutEvents();
    }

    private static void Execute(ICommand command, object item)
    {
        // A null command, or one whose CanExecute returns false, does nothing.
        if (command?.CanExecute(item) == true)
        {
            command.Execute(item);
        }
    }

    private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();
}
