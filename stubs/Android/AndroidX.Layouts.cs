// Stand-in for AndroidX: AndroidX.CardView.Widget, AndroidX.ConstraintLayout.Widget,
// AndroidX.CoordinatorLayout.Widget and AndroidX.DrawerLayout.Widget, only the members the app calls.
namespace AndroidX.CardView.Widget
{
    public class CardView : global::Android.Widget.FrameLayout
    {
        public CardView(global::Android.Content.Context context) : base(context) { }
        public CardView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public virtual int CardBackgroundColor { get; private set; }
        public virtual void SetCardBackgroundColor(int color) => CardBackgroundColor = color;
        public virtual float CardElevation { get; set; }
        public virtual float Radius { get; set; }
    }
}
namespace AndroidX.ConstraintLayout.Widget
{
    using Context = global::Android.Content.Context;
    using IAttributeSet = global::Android.Util.IAttributeSet;

    public class ConstraintLayout : global::Android.Views.ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context) { }
    }
}
namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : global::Android.Views.ViewGroup
    {
        public CoordinatorLayout(global::Android.Content.Context context) : base(context) { }
        public CoordinatorLayout(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context) { }
        public abstract class Behavior : global::Java.Lang.Object { }
    }
}
namespace AndroidX.DrawerLayout.Widget
{
    using Context = global::Android.Content.Context;
    using IAttributeSet = global::Android.Util.IAttributeSet;
    using View = global::Android.Views.View;

    /// <summary>Open or closed; listeners hear it change.</summary>
    public class DrawerLayout : global::Android.Views.ViewGroup
    {
        public const int LockModeUnlocked = 0, LockModeLockedClosed = 1, LockModeLockedOpen = 2;
        readonly List<IDrawerListener> listeners = new();
        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context) { }
        public virtual bool IsOpen { get; private set; }
        public virtual int DrawerLockMode { get; private set; }
        /// <summary>
        /// Locked open only records the mode here and leaves the drawer shut, unlike AndroidX,
        /// which opens it.
        /// </summary>
        public virtual void SetDrawerLockMode(int lockMode) { DrawerLockMode = lockMode; if (lockMode == LockModeLockedClosed) CloseDrawers(); }
        public virtual void AddDrawerListener(IDrawerListener listener) => listeners.Add(listener);
        public virtual void RemoveDrawerListener(IDrawerListener listener) => listeners.Remove(listener);
        public virtual bool IsDrawerOpen(int gravity) => IsOpen;
        public virtual void OpenDrawer(int gravity)
        {
            // The stub refuses to open a drawer that is locked closed, opens at once and calls
            // only OnDrawerOpened, never OnDrawerSlide or OnDrawerStateChanged; AndroidX lets the
            // app open a locked-closed drawer and animates first.
            if (IsOpen || DrawerLockMode == LockModeLockedClosed) return;
            IsOpen = true;
            foreach (var l in listeners.ToList()) l.OnDrawerOpened(this);
        }
        public virtual void CloseDrawer(int gravity) => CloseDrawers();
        public virtual void CloseDrawers()
        {
            if (!IsOpen) return;
            IsOpen = false;
            foreach (var l in listeners.ToList()) l.OnDrawerClosed(this);
        }
        public interface IDrawerListener : global::Android.Runtime.IJavaObject
        {
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
    }
}
