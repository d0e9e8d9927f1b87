/*
 * RecyclerView adapter for choosing one item: each row shows a title and an optional subtitle, and
 * a tap passes the row's item to the callback given to SetItems. Labels come from the supplied
 * functions. The title falls back to ToString, and the subtitle is hidden when no function is
 * given or it returns empty text. The adapter keeps no selection state of its own.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Mobile.Core.Common.Droid;

public class SingleSelectionAdapter<T> : RecyclerView.Adapter
{
    /// <summary>
    /// Held weakly so the adapter does not keep the context alive; Context returns null once it is
    /// collected.
    /// </summary>
    WeakReference _context;
    protected Android.Content.Context Context
    {
        get
        {
            if (_context == null || !_context.IsAlive)
            {
                return null;
            }

            return _context.Target as Android.Content.Context;
        }
    }
    protected IList<T> Items { get; set; }
    private Func<T, string> DisplayTitle { get; set; }
    private Func<T, string> DisplaySubTitle { get; set; }
    protected Action<T> OnItemClickHandler { get; set; }

    public override int ItemCount => Items?.Count ?? 0;


    public SingleSelectionAdapter(Android.Content.Context context)
    {
        _context = new WeakReference(context);
    }

    /// <summary>
    /// Replaces the items and all callbacks together; the caller still needs to notify the adapter
    /// for rows to refresh.
    /// </summary>
    public void SetItems(IEnumerable<T> items, Action<T> onItemClick, Func<T, string> displayTitle, Func<T, string> displaySubitle)
    {
        Items = items.ToList();
        OnItemClickHandler = onItemClick;
        DisplayTitle = displayTitle;
        DisplaySubTitle = displaySubitle;
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var view = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.ItemSearchTwoRows, parent, false);
        return new SingleSelectionViewHolder(view);
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        var vh = holder as SingleSelectionViewHolder;
        var item = Items[position];
        if (DisplayTitle == null)
        {
            vh.Title.Text = item.ToString();
        }
        else
        {
            vh.Title.Text = DisplayTitle(item);
        }

        if (DisplaySubTitle == null)
        {
            // The subtitle is hidden on each branch that has no text and made visible explicitly
            // otherwise, because a recycled holder may carry the previous row's visibility.
            vh.SubTitle.Hide();
        }
        else
        {
            var subTitle = DisplaySubTitle(item);
            if (subTitle.IsEmpty())
            {
                vh.SubTitle.Hide();
            }
            else
            {
                vh.SubTitle.Visibility = ViewStates.Visible;
                vh.SubTitle.Text = subTitle;
            }
        }

        // Uses the position captured at bind time, whereas the multi-selection adapter reads
        // BindingAdapterPosition when the row is tapped.
        vh.ItemView.AddClickHandler(() => OnItemClick(position));
    }

    protected void OnItemClick(int position)
    {
        // With no callback set, taps do nothing.
        OnItemClickHandler?.Invoke(Items[position]);
    }

    public class SingleSelectionViewHolder : RecyclerView.ViewHolder
    {
        public TextView Title { get; private set; }
        public TextView SubTitle { get; private set; }

        public SingleSelectionViewHolder(View itemView)
            : base(itemView)
        {
            Title = itemView.FindViewById<TextView>(Resource.Id.Title);
            SubTitle = itemView.FindViewById<TextView>(Resource.Id.SubTitle);
        }
    }
}
