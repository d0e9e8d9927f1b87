/*
 * Adds, inserts, removes and replaces ranges by editing the underlying Items list directly, which
 * raises no per-item notices; ChangeRange then raises Count, the indexer and a single Reset
 * change.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Mobile.Core.Mvvm.Common.Collections;

// Bulk changes raise one Reset notice, so a bound list refreshes once.
public class ObservableRangeCollection<T> : ObservableCollection<T>
{
    public void AddRange(IEnumerable<T> items) => InsertRange(items, Count);

    public void InsertRange(IEnumerable<T> items, int index) => ChangeRange(index, 0, items);

    public void RemoveRange(int index, int count) => ChangeRange(index, count, []);

    public void ReplaceRange(IEnumerable<T> items, int index, int count) => ChangeRange(index, count, items);

    public void ReplaceWith(IEnumerable<T> items) => ChangeRange(0, Count, items);

    private void ChangeRange(int index, int removeCount, IEnumerable<T> items)
    {
        CheckReentrancy();
        // Items are read into a list before the range check, so a lazy sequence is enumerated even
        // when the check then throws.
        var added = items.ToList();
        // For example, with 5 items, index 3 plus removeCount 3 makes 6, which is past Count, so
        // it throws.
        if (index < 0 || removeCount < 0 || index + removeCount > Count)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        for (var i = 0; i < removeCount; i++)
        {
            // Removing at the same index each time works because the later items shift down into
            // it.
            Items.RemoveAt(index);
        }

        for (var i = 0; i < added.Count; i++)
        {
            Items.Insert(index + i, added[i]);
        }

        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}
