/*
 * Abstract RecyclerView adapter base that holds the item list and a weakly referenced context, and
 * offers ways to replace the list with or without ordering. Subclasses create and bind the views.
 * Only ClearItems notifies the adapter, so after the other setters the caller has to raise change
 * notifications itself.
 */
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Content;

namespace Mobile.Core.Common.Droid;

public abstract class BaseCoreListAdapter<T> : RecyclerView.Adapter
{
    /// <summary>
    /// Held weakly so the adapter does not keep an activity alive; Context returns null once the
    /// target is collected.
    /// </summary>
    WeakReference _context;
    protected IList<T> Items { get; set; }

    protected Android.Content.Context Context
    {
        get
        {
            if (_context == null || !_context.IsAlive)            
                return null;
            return _context.Target as Android.Content.Context;
        }
    }

    protected BaseCoreListAdapter(Android.Content.Context context)
    {
        _context = new WeakReference(context);
    }

    public void SetItemsWithoutSorting(IEnumerable<T> items)
    {
        Items = items.ToList();
    }

    public void SetItems(IEnumerable<T> items, bool order = true)
    {
        if (order)
        {
            // The default ordering sorts by ToString text. For types without a ToString override,
            // every item gives the same text, and the stable sort keeps the given order.
            Items = items.OrderBy(i => i.ToString()).ToList();
        }
        else
        {
            Items = items.ToList();
        }
    }

    public void SetItems<TKey>(IEnumerable<T> items, Func<T, TKey> order)
    {
        Items = items.OrderBy(order).ToList();
    }

    public void SetItemsDescending<TKey>(IEnumerable<T> items, Func<T, TKey> order)
    {
        Items = items.OrderByDescending(order).ToList();
    }

    /// <summary>
    /// Removes from the front up to the original count, then reports that removed range. The
    /// follow-up range change uses ItemCount, which is now 0. A null Items gives a count of 0, so
    /// nothing is removed.
    /// </summary>
    public virtual void ClearItems()
    {
        var total = ItemCount;
        for (int i = 0; i < total; i++)            
            Items.RemoveAt(0);            

        NotifyItemRangeRemoved(0, total);
        NotifyItemRangeChanged(0, ItemCount);
    }


    public override int ItemCount => Items?.Count ?? 0;

    protected Android.Graphics.Color GetColor(int id)
    {
        // These resource helpers require a live Context, unlike GetString, which returns null once
        // the context is gone.
        return new Android.Graphics.Color(ContextCompat.GetColor(Context, id));
    }

    protected Android.Graphics.Drawables.Drawable GetDrawable(int id)
    {
        return ContextCompat.GetDrawable(Context, id);
    }
    protected string GetString(int id)
    {
        return Context?.GetString(id);
    }
}
