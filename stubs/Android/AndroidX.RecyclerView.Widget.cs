// Stand-in for AndroidX: AndroidX.RecyclerView.Widget. A RecyclerView creates and binds a holder
// for every item when its adapter is set or notified (there is no scrolling or recycling).
namespace AndroidX.RecyclerView.Widget;

using Canvas = global::Android.Graphics.Canvas;
using Context = global::Android.Content.Context;
using Drawable = global::Android.Graphics.Drawables.Drawable;
using IAttributeSet = global::Android.Util.IAttributeSet;
using Object = global::Java.Lang.Object;
using Rect = global::Android.Graphics.Rect;
using View = global::Android.Views.View;
using ViewGroup = global::Android.Views.ViewGroup;

public class RecyclerView : ViewGroup
{
    public const int Horizontal = 0;
    public const int Vertical = 1;
    public const int NoPosition = -1;
    Adapter adapter;
    LayoutManager layout;
    internal readonly List<ViewHolder> Holders = new();
    readonly List<ItemDecoration> decorations = new();
    readonly List<OnScrollListener> scrollListeners = new();
    public RecyclerView(Context context) : base(context) { }
    public RecyclerView(Context context, IAttributeSet attrs) : base(context) { }
    public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }

    public virtual bool HasFixedSize { get; set; }
    public virtual int ItemDecorationCount => decorations.Count;
    public virtual Adapter GetAdapter() => adapter;
    public virtual LayoutManager GetLayoutManager() => layout;
    public virtual void SetLayoutManager(LayoutManager layout) => this.layout = layout;
    public virtual void SetAdapter(Adapter adapter)
    {
        if (this.adapter != null) { this.adapter.Attached.Remove(this); this.adapter.OnDetachedFromRecyclerView(this); }
        this.adapter = adapter;
        if (adapter != null) { adapter.Attached.Add(this); adapter.OnAttachedToRecyclerView(this); }
        Rebuild();
    }
    public virtual void SwapAdapter(Adapter adapter, bool removeAndRecycleExistingViews) => SetAdapter(adapter);
    public virtual void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);
    public virtual void RemoveItemDecoration(ItemDecoration decor) => decorations.Remove(decor);
    public virtual void AddOnScrollListener(OnScrollListener listener) => scrollListeners.Add(listener);
    public virtual void RemoveOnScrollListener(OnScrollListener listener) => scrollListeners.Remove(listener);
    /// <summary>
    /// Both scroll calls do nothing here, unlike AndroidX, which scrolls the list to the item.
    /// </summary>
    public virtual void ScrollToPosition(int position) { }
    /// <summary>Every item is laid out at once: the list is never scrolled.</summary>
    public virtual int ComputeVerticalScrollOffset() => 0;
    public virtual void SmoothScrollToPosition(int position) { }
    public virtual int GetChildAdapterPosition(View child) => Holders.FindIndex(h => h.ItemView == child);
    public virtual ViewHolder GetChildViewHolder(View child) => Holders.FirstOrDefault(h => h.ItemView == child);
    public virtual ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < Holders.Count ? Holders[position] : null;
    public virtual View FindContainingItemView(View view) { for (var v = view; v != null; v = v.Parent as View) if (v.Parent == this) return v; return null; }

    /// <summary>Drops every holder and creates and binds one per item, in order.</summary>
    internal void Rebuild()
    {
        foreach (var h in Holders) { RemoveView(h.ItemView); adapter?.OnViewRecycled(h); h.Owner = null; }
        Holders.Clear();
        if (adapter == null) return;
        for (var i = 0; i < adapter.ItemCount; i++)
        {
            var type = adapter.GetItemViewType(i);
            var holder = adapter.OnCreateViewHolder(this, type);
            holder.ItemViewType = type;
            holder.Owner = this;
            Holders.Add(holder);
            // A view that already has a parent is moved here, unlike AndroidX, which throws
            // IllegalStateException when a newly created holder's view is already attached.
            if (holder.ItemView.Parent is ViewGroup p) p.RemoveView(holder.ItemView);
            AddView(holder.ItemView);
            adapter.OnBindViewHolder(holder, i);
        }
        Rebuilt?.Invoke();
    }
    internal Action Rebuilt;
    internal void Rebind(int position)
    {
        if (position < 0 || position >= Holders.Count || Holders.Count != adapter.ItemCount) { Rebuild(); return; }
        adapter.OnBindViewHolder(Holders[position], position);
    }

    public abstract class Adapter : Object
    {
        internal readonly List<RecyclerView> Attached = new();
        protected Adapter() { }
        public abstract int ItemCount { get; }
        public virtual bool HasStableIds { get; set; }
        public virtual int GetItemViewType(int position) => 0;
        public virtual long GetItemId(int position) => -1;
        public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
        public abstract void OnBindViewHolder(ViewHolder holder, int position);
        public virtual void OnViewRecycled(ViewHolder holder) { }
        public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
        public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }
        void Each(Action<RecyclerView> action) { foreach (var r in Attached.ToList()) action(r); }
        public void NotifyDataSetChanged() => Each(r => r.Rebuild());
        public void NotifyItemChanged(int position) => Each(r => r.Rebind(position));
        /// <summary>
        /// The payload is dropped and the two-argument OnBindViewHolder runs, unlike AndroidX,
        /// which passes payloads to the three-argument overload.
        /// </summary>
        public void NotifyItemChanged(int position, Object payload) => NotifyItemChanged(position);
        public void NotifyItemRangeChanged(int positionStart, int itemCount) => Each(r => { for (var i = positionStart; i < positionStart + itemCount; i++) r.Rebind(i); });
        /// <summary>
        /// Inserts, removes and moves rebuild every holder without animation, unlike AndroidX,
        /// which updates only the affected positions.
        /// </summary>
        public void NotifyItemInserted(int position) => NotifyDataSetChanged();
        public void NotifyItemRemoved(int position) => NotifyDataSetChanged();
        public void NotifyItemMoved(int fromPosition, int toPosition) => NotifyDataSetChanged();
        public void NotifyItemRangeInserted(int positionStart, int itemCount) => NotifyDataSetChanged();
        public void NotifyItemRangeRemoved(int positionStart, int itemCount) => NotifyDataSetChanged();
    }
    public abstract class ViewHolder : Object
    {
        internal RecyclerView Owner;
        protected ViewHolder(View itemView) { ItemView = itemView ?? throw new global::Java.Lang.IllegalArgumentException("itemView may not be null"); }
        public View ItemView { get; set; }
        public int ItemViewType { get; internal set; }
        public int BindingAdapterPosition => Owner?.Holders.IndexOf(this) ?? NoPosition;
        public int AbsoluteAdapterPosition => BindingAdapterPosition;
        public int AdapterPosition => BindingAdapterPosition;
        public int LayoutPosition => BindingAdapterPosition;
        public long ItemId => Owner?.adapter.GetItemId(BindingAdapterPosition) ?? -1;
    }
    public abstract class LayoutManager : Object { }
    public class ItemDecoration : Object
    {
        public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) { }
        public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
        public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state) { }
    }
    public abstract class OnScrollListener : Object
    {
        public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
    }
    public class State : Object { }
    public new class LayoutParams : MarginLayoutParams
    {
        public LayoutParams(int width, int height) : base(width, height) { }
    }
}
public class LinearLayoutManager : RecyclerView.LayoutManager
{
    public const int Horizontal = 0;
    public const int Vertical = 1;
    public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
    public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }
    public virtual int Orientation { get; set; }
    public virtual bool ReverseLayout { get; set; }
    public virtual bool StackFromEnd { get; set; }
    public virtual void ScrollToPositionWithOffset(int position, int offset) { }
}
public class GridLayoutManager : LinearLayoutManager
{
    public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
    public virtual int SpanCount { get; set; }
}
public class DividerItemDecoration : RecyclerView.ItemDecoration
{
    public const int Horizontal = 0;
    public const int Vertical = 1;
    /// <summary>
    /// Draws no divider and ignores the drawable, unlike AndroidX, which draws one between items.
    /// </summary>
    public DividerItemDecoration(Context context, int orientation) { }
    public virtual void SetDrawable(Drawable drawable) { }
}
/// <summary>Swipes and drags come from touch gestures, which the stand-in does not make; the callback is kept.</summary>
public class ItemTouchHelper : RecyclerView.ItemDecoration
{
    public const int Up = 1, Down = 2, Left = 4, Right = 8, Start = 16, End = 32;
    public const int ActionStateIdle = 0, ActionStateSwipe = 1, ActionStateDrag = 2;
    public ItemTouchHelper(Callback callback) { TouchCallback = callback; }
    public Callback TouchCallback { get; }
    public virtual void AttachToRecyclerView(RecyclerView recyclerView) { }
    public abstract class Callback : Object
    {
        public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
        public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
        public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
        public virtual void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive) { }
        public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) { }
        public virtual float GetSwipeThreshold(RecyclerView.ViewHolder viewHolder) => 0.5f;
        /// <summary>
        /// Puts swipe directions in bits 8 to 15 and drag directions in bits 16 to 23 but leaves
        /// the low idle-state byte zero, unlike AndroidX, which also sets both there.
        /// </summary>
        public static int MakeMovementFlags(int dragFlags, int swipeFlags) => (swipeFlags << 8) | (dragFlags << 16);
    }
    public abstract class SimpleCallback : Callback
    {
        readonly int dragDirs, swipeDirs;
        protected SimpleCallback(int dragDirs, int swipeDirs) { this.dragDirs = dragDirs; this.swipeDirs = swipeDirs; }
        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => MakeMovementFlags(dragDirs, swipeDirs);
    }
}
