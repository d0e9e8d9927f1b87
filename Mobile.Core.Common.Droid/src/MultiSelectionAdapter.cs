/*
 * RecyclerView adapter for picking several items: each row shows text and a check image, and
 * tapping a row toggles the check and adds or removes the item in SelectedItems. SetItems supplies
 * the items and an optional label function, with ToString as the fallback. SelectedItems is not
 * created here, so callers must assign it before rows are bound.
 */
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Mobile.Core.Common.Droid;

public class MultiSelectionAdapter<T> : RecyclerView.Adapter
{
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
    /// <summary>
    /// Read with Contains and Remove, so item equality decides which rows show as checked. Equal
    /// items in Items share one checked state.
    /// </summary>
    public List<T> SelectedItems { get; set; }
    private Func<T, string> DisplayObject { get; set; }

    public override int ItemCount => Items?.Count ?? 0;

    private Drawable DrawableCheck { get; set; }

    public MultiSelectionAdapter(Android.Content.Context context, Drawable imgCheck)
    {
        _context = new WeakReference(context);
        DrawableCheck = imgCheck;
    }

    public void SetItems(IEnumerable<T> items, Func<T, string> display)
    {
        Items = items.ToList();
        DisplayObject = display;
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var view = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.ItemMultipleSelect, parent, false);
        return new MultiSelectViewHolder(view);
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        var vh = holder as MultiSelectViewHolder;
        var item = Items[position];
        if (DisplayObject == null)
        {
            vh.Text.Text = item.ToString();
        }
        else
        {
            vh.Text.Text = DisplayObject(item);
        }

        vh.ImageCheck.SetImageDrawable(DrawableCheck);
        // Set on every bind so that a recycled holder does not keep the previous item's check
        // state.
        vh.ImageCheck.Visible(SelectedItems.Contains(item));

        // The handler captures the holder, not the position, and reads BindingAdapterPosition when
        // tapped, so it follows later moves.
        vh.ItemView.AddClickHandler(() => OnClick(vh));
    }

    void OnClick(MultiSelectViewHolder holder)
    {
        // Flips the check's visibility first, then reads IsShown to decide between adding and
        // removing the item.
        holder.ImageCheck.Visible(!holder.ImageCheck.IsShown);
        if (holder.ImageCheck.IsShown)
        {
            SelectedItems.Add(Items[holder.BindingAdapterPosition]);
        }
        else
        {
            SelectedItems.Remove(Items[holder.BindingAdapterPosition]);
        }
    }

    public class MultiSelectViewHolder : RecyclerView.ViewHolder
    {
        public TextView Text { get; private set; }
        public ImageView ImageCheck { get; private set; }

        public MultiSelectViewHolder(View itemView)
            : base(itemView)
        {
            Text = itemView.FindViewById<TextView>(Resource.Id.textViewSelect);
            ImageCheck = itemView.FindViewById<ImageView>(Resource.Id.imageViewSelect);
        }
    }
}
