// Stand-in for AndroidX: AndroidX.ViewPager2 (Adapter, Widget). The pager keeps a page for every
// item (in an inner RecyclerView) and shows the current one.
namespace AndroidX.ViewPager2.Adapter
{
    using Fragment = global::AndroidX.Fragment.App.Fragment;
    using FragmentActivity = global::AndroidX.Fragment.App.FragmentActivity;
    using FragmentManager = global::AndroidX.Fragment.App.FragmentManager;
    using FrameLayout = global::Android.Widget.FrameLayout;
    using Lifecycle = global::AndroidX.Lifecycle.Lifecycle;
    using RecyclerView = global::AndroidX.RecyclerView.Widget.RecyclerView;
    using View = global::Android.Views.View;
    using ViewGroup = global::Android.Views.ViewGroup;

    /// <summary>Each page is a fragment (CreateFragment) added to the manager in the page's frame.</summary>
    public abstract class FragmentStateAdapter : RecyclerView.Adapter
    {
        readonly FragmentManager manager;
        readonly Dictionary<int, Fragment> pages = new();
        protected FragmentStateAdapter(Fragment fragment) : this(fragment.ChildFragmentManager, fragment.Lifecycle) { }
        protected FragmentStateAdapter(FragmentActivity activity) : this(activity.SupportFragmentManager, activity.Lifecycle) { }
        /// <summary>
        /// The lifecycle argument is ignored in this stub, unlike AndroidX, which uses it to move
        /// off-screen page fragments to a lower lifecycle state.
        /// </summary>
        protected FragmentStateAdapter(FragmentManager fragmentManager, Lifecycle lifecycle) { manager = fragmentManager; }
        public abstract Fragment CreateFragment(int position);
        public override long GetItemId(int position) => position;
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => new FragmentViewHolder(new FrameLayout(parent.Context) { Id = View.GenerateViewId() });
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (pages.TryGetValue(position, out var old) && old.IsAdded) manager.BeginTransaction().Remove(old).CommitNow();
            // Each bind creates a fresh fragment and drops the previous one, unlike AndroidX,
            // which keeps one fragment per item id and reuses it.
            var fragment = pages[position] = CreateFragment(position);
            manager.BeginTransaction().Add(holder.ItemView.Id, fragment, "f" + GetItemId(position)).CommitNow();
        }
    }
    public sealed class FragmentViewHolder : RecyclerView.ViewHolder
    {
        public FragmentViewHolder(FrameLayout container) : base(container) { }
    }
}
namespace AndroidX.ViewPager2.Widget
{
    using Context = global::Android.Content.Context;
    using IAttributeSet = global::Android.Util.IAttributeSet;
    using MainQueue = global::Android.OS.MainQueue;
    using RecyclerView = global::AndroidX.RecyclerView.Widget.RecyclerView;
    using ViewStates = global::Android.Views.ViewStates;

    public class ViewPager2 : global::Android.Views.ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int OrientationHorizontal = 0;
        readonly RecyclerView pages;
        readonly List<OnPageChangeCallback> callbacks = new();
        int current;
        public ViewPager2(Context context) : this(context, null) { }
        public ViewPager2(Context context, IAttributeSet attrs) : base(context)
        {
            pages = new RecyclerView(context) { Rebuilt = ShowCurrent };
            AddView(pages);
        }
        public virtual RecyclerView.Adapter Adapter
        {
            get => pages.GetAdapter();
            set
            {
                pages.SetAdapter(value);
                if (current >= (value?.ItemCount ?? 0)) current = 0;
                ShowCurrent();
                MainQueue.Post(() => { if (Adapter == value && value?.ItemCount > 0) foreach (var c in callbacks.ToList()) c.OnPageSelected(current); });
            }
        }
        public virtual int CurrentItem { get => current; set => SetCurrentItem(value, true); }
        public virtual int OffscreenPageLimit { get; set; }
        public virtual bool UserInputEnabled { get; set; } = true;
        public virtual int Orientation { get; set; }
        /// <summary>
        /// smoothScroll is ignored here: the page switches at once, and callbacks get no
        /// OnPageScrolled and no dragging or settling states, unlike AndroidX, which animates a
        /// smooth scroll.
        /// </summary>
        public virtual void SetCurrentItem(int item, bool smoothScroll)
        {
            var count = Adapter?.ItemCount ?? 0;
            if (count == 0) return;
            item = Math.Clamp(item, 0, count - 1);
            if (item == current) return;
            current = item;
            ShowCurrent();
            foreach (var c in callbacks.ToList()) { c.OnPageSelected(item); c.OnPageScrollStateChanged(ScrollStateIdle); }
        }
        void ShowCurrent() { for (var i = 0; i < pages.ChildCount; i++) pages.GetChildAt(i).Visibility = i == current ? ViewStates.Visible : ViewStates.Gone; }
        public virtual void RegisterOnPageChangeCallback(OnPageChangeCallback callback) => callbacks.Add(callback);
        public virtual void UnregisterOnPageChangeCallback(OnPageChangeCallback callback) => callbacks.Remove(callback);
        public abstract class OnPageChangeCallback : global::Java.Lang.Object
        {
            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
            public virtual void OnPageSelected(int position) { }
            public virtual void OnPageScrollStateChanged(int state) { }
        }
    }
}
