// Stand-in for Android: Android.Views, only the members the app calls. Views keep their properties
// and raise their events; LayoutInflater builds view trees from the app's layout XML.
namespace Android.Views;

using System.Reflection;
using System.Xml.Linq;
using Animation = global::Android.Views.Animations.Animation;
using Canvas = global::Android.Graphics.Canvas;
using Color = global::Android.Graphics.Color;
using ColorDrawable = global::Android.Graphics.Drawables.ColorDrawable;
using ColorStateList = global::Android.Content.Res.ColorStateList;
using Configuration = global::Android.Content.Res.Configuration;
using Context = global::Android.Content.Context;
using ContextWrapper = global::Android.Content.ContextWrapper;
using DisplayMetrics = global::Android.Util.DisplayMetrics;
using Drawable = global::Android.Graphics.Drawables.Drawable;
using IAttributeSet = global::Android.Util.IAttributeSet;
using IBinder = global::Android.OS.IBinder;
using IRunnable = global::Java.Lang.IRunnable;
using Insets = global::Android.Graphics.Insets;
using JniHandleOwnership = global::Android.Runtime.JniHandleOwnership;
using LayoutTransition = global::Android.Animation.LayoutTransition;
using MainQueue = global::Android.OS.MainQueue;
using MenuBuilder = global::AndroidX.AppCompat.View.Menu.MenuBuilder;
using Object = global::Java.Lang.Object;
using PorterDuff = global::Android.Graphics.PorterDuff;
using Rect = global::Android.Graphics.Rect;
using Resources = global::Android.Content.Res.Resources;
using ResourceTable = global::Android.Content.Res.ResourceTable;

public class ContextThemeWrapper : ContextWrapper
{
    public ContextThemeWrapper() { }
    public ContextThemeWrapper(Context baseContext, int themeResId) : base(baseContext) { }
}
public interface IViewParent : global::Android.Runtime.IJavaObject { }
public class View : Object
{
    /// <summary>
    /// One focused view is shared by every view in the process. On Android, each window tracks its
    /// own focus.
    /// </summary>
    static View focused;
    readonly ViewTreeObserver observer;
    IOnClickListener clickListener;
    IOnLongClickListener longClickListener;
    IOnTouchListener touchListener;
    Drawable background;

    public View(Context context) { Context = context; observer = new ViewTreeObserver(); }
    public View(Context context, IAttributeSet attrs) : this(context) { }
    public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
    public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
    protected View(IntPtr javaReference, JniHandleOwnership transfer) : this(global::Android.App.Application.Context) { }

    EventHandler click;
    /// <summary>As on Android, a click handler makes the view clickable.</summary>
    public event EventHandler Click { add { click += value; Clickable = true; } remove => click -= value; }
    public event EventHandler<LongClickEventArgs> LongClick;
    public event EventHandler<FocusChangeEventArgs> FocusChange;
    public event EventHandler<TouchEventArgs> Touch;

    public Context Context { get; }
    public virtual Resources Resources => Context?.Resources ?? Resources.System;
    public virtual int Id { get; set; } = -1;
    public virtual Object Tag { get; set; }
    public virtual ViewStates Visibility { get; set; }
    public virtual bool Enabled { get; set; } = true;
    public virtual float Alpha { get; set; } = 1;
    public virtual bool Clickable { get; set; }
    public virtual bool LongClickable { get; set; }
    public virtual bool Focusable { get; set; } = true;
    public virtual bool FocusableInTouchMode { get; set; }
    public virtual bool Selected { get; set; }
    public virtual bool Activated { get; set; }
    public virtual bool NestedScrollingEnabled { get; set; }
    public virtual string ContentDescription { get; set; }
    public virtual TextAlignment TextAlignment { get; set; }
    public virtual float Rotation { get; set; }
    public virtual float TranslationX { get; set; }
    public virtual float TranslationY { get; set; }
    public virtual float ScaleX { get; set; } = 1;
    public virtual float ScaleY { get; set; } = 1;
    public virtual float PivotX { get; set; }
    public virtual float PivotY { get; set; }
    public virtual float Elevation { get; set; }
    public virtual Drawable Background { get => background; set => background = value; }
    public virtual ColorStateList BackgroundTintList { get; set; }
    public virtual PorterDuff.Mode BackgroundTintMode { get; set; }
    public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
    public virtual IViewParent Parent { get; internal set; }
    public View RootView { get { var v = this; while (v.Parent is View p) v = p; return v; } }
    public virtual ViewTreeObserver ViewTreeObserver => observer;
    /// <summary>
    /// This is always null here. On Android, a view has a token once it is attached to a window.
    /// </summary>
    public virtual IBinder WindowToken => null;
    public virtual int Left { get; set; }
    public virtual int Top { get; set; }
    public virtual int Right { get; set; }
    public virtual int Bottom { get; set; }
    public virtual int Width => Right - Left;
    public virtual int Height => Bottom - Top;
    /// <summary>
    /// This returns the current layout size, because Measure below is empty. On Android, the
    /// measured size comes from the last measure pass.
    /// </summary>
    public virtual int MeasuredWidth => Width;
    public virtual int MeasuredHeight => Height;
    public virtual int PaddingLeft { get; private set; }
    public virtual int PaddingTop { get; private set; }
    public virtual int PaddingRight { get; private set; }
    public virtual int PaddingBottom { get; private set; }
    public virtual bool IsFocused => focused == this;
    public virtual bool HasFocus => focused != null && (focused == this || (this is ViewGroup g && g.IsAncestorOf(focused)));
    /// <summary>Visible, and so are all its parents.</summary>
    public virtual bool IsShown => Visibility == ViewStates.Visible && (Parent is not View p || p.IsShown);

    public virtual float GetX() => Left + TranslationX;
    public virtual float GetY() => Top + TranslationY;
    public virtual void SetX(float x) => TranslationX = x - Left;
    public virtual void SetY(float y) => TranslationY = y - Top;
    /// <summary>
    /// This gives only this view's own offset plus translation, without adding its parents'
    /// positions. Android sums the offsets of every ancestor. GetLocationOnScreen returns the same
    /// value.
    /// </summary>
    public virtual void GetLocationInWindow(int[] location) { location[0] = (int)GetX(); location[1] = (int)GetY(); }
    public virtual void GetLocationOnScreen(int[] location) => GetLocationInWindow(location);
    public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
    public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
    public virtual void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Resources.GetDrawable(resid, null);
    public virtual void SetBackgroundDrawable(Drawable drawable) => Background = drawable;
    public virtual void SetOnClickListener(IOnClickListener listener) { clickListener = listener; Clickable = true; }
    public virtual void SetOnLongClickListener(IOnLongClickListener listener) { longClickListener = listener; LongClickable = true; }
    public virtual void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;
    /// <summary>
    /// The listener is dropped and never receives insets, unlike on Android.
    /// </summary>
    public virtual void SetOnApplyWindowInsetsListener(IOnApplyWindowInsetsListener listener) { }

    /// <summary>Runs the click listener and Click handlers, as a tap does; false when there is none.</summary>
    public virtual bool PerformClick()
    {
        var handled = clickListener != null || click != null;
        clickListener?.OnClick(this);
        click?.Invoke(this, EventArgs.Empty);
        return handled;
    }
    public virtual bool PerformLongClick()
    {
        if (longClickListener != null && longClickListener.OnLongClick(this)) return true;
        if (LongClick == null) return false;
        var args = new LongClickEventArgs(true);
        LongClick(this, args);
        return args.Handled;
    }
    /// <summary>Offers a touch event to the touch listener and Touch handlers.</summary>
    public virtual bool DispatchTouchEvent(MotionEvent e)
    {
        if (!Enabled) return false;
        if (touchListener != null && touchListener.OnTouch(this, e)) return true;
        if (Touch == null) return OnTouchEvent(e);
        var args = new TouchEventArgs(true, e);
        Touch(this, args);
        return args.Handled;
    }
    public virtual bool OnTouchEvent(MotionEvent e) => false;
    /// <summary>
    /// Always reports success and gives no feedback.
    /// </summary>
    public virtual bool PerformHapticFeedback(FeedbackConstants feedbackConstant) => true;

    public virtual bool RequestFocus()
    {
        // A ViewGroup takes focus itself here. On Android, a ViewGroup may hand focus to a
        // descendant, depending on its descendant-focusability setting.
        if (!Focusable || !Enabled || !IsShown) return false;
        if (focused == this) return true;
        var old = focused;
        focused = this;
        old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
        FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
        return true;
    }
    public virtual void ClearFocus()
    {
        if (focused != this) return;
        focused = null;
        FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
    }
    public virtual View FindFocus() => HasFocus ? focused : null;

    public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
    public View FindViewById(int id) => id == -1 ? null : FindViewTraversal(id);
    protected internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
    public T RequireViewById<T>(int id) where T : View => FindViewById<T>(id) ?? throw new global::Java.Lang.IllegalStateException("ID does not reference a View inside this View");
    public virtual View FindViewWithTag(Object tag) => Equals(Tag, tag) ? this : null;
    static int nextGeneratedId = 1;
    /// <summary>
    /// The counter is incremented before it is read, so the first id handed out is 2. Android
    /// starts at 1.
    /// </summary>
    public static int GenerateViewId() => Interlocked.Increment(ref nextGeneratedId);
    public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

    public virtual bool Post(Action action) { MainQueue.Post(action); return true; }
    public virtual bool Post(IRunnable action) => Post(action.Run);
    public virtual bool PostDelayed(Action action, long delayMillis) { MainQueue.PostDelayed(action, delayMillis); return true; }
    public virtual bool PostDelayed(IRunnable action, long delayMillis) => PostDelayed(action.Run, delayMillis);
    /// <summary>
    /// Runs as a plain Post on the main queue, with no wait for an animation frame.
    /// </summary>
    public virtual void PostOnAnimation(IRunnable action) => Post(action);
    public virtual bool RemoveCallbacks(Action action) { MainQueue.Remove(action); return true; }

    public virtual ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
    /// <summary>Animations end at once: the listener hears start and end on the main queue.</summary>
    public virtual void StartAnimation(Animation animation) => animation?.Run();
    public virtual void ClearAnimation() { }
    /// <summary>
    /// Invalidate, RequestLayout and Measure do nothing, so there is no layout pass. Size changes
    /// only through Layout.
    /// </summary>
    public virtual void Invalidate() { }
    public virtual void SetWillNotDraw(bool willNotDraw) { }
    public virtual void RequestLayout() { }
    public virtual void JumpDrawablesToCurrentState() { }
    public virtual void ScrollTo(int x, int y) { }
    public virtual void Measure(int widthMeasureSpec, int heightMeasureSpec) { }
    public virtual void Layout(int l, int t, int r, int b) { var (w, h) = (Width, Height); (Left, Top, Right, Bottom) = (l, t, r, b); if (w != Width || h != Height) OnSizeChanged(Width, Height, w, h); }
    public virtual bool OnCheckIsTextEditor() => false;
    protected virtual void OnConfigurationChanged(Configuration newConfig) { }
    protected virtual void OnDraw(Canvas canvas) { }
    /// <summary>
    /// Only OnDraw runs. Android's Draw also draws the background and the children.
    /// </summary>
    public virtual void Draw(Canvas canvas) => OnDraw(canvas);
    protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
    protected virtual void OnAttachedToWindow() { }
    protected virtual void OnDetachedFromWindow() { }
    protected virtual void OnFinishInflate() { }
    internal void FinishInflate() => OnFinishInflate();

    public interface IOnClickListener : global::Android.Runtime.IJavaObject { void OnClick(View v); }
    public interface IOnLongClickListener : global::Android.Runtime.IJavaObject { bool OnLongClick(View v); }
    public interface IOnTouchListener : global::Android.Runtime.IJavaObject { bool OnTouch(View v, MotionEvent e); }
    public interface IOnApplyWindowInsetsListener : global::Android.Runtime.IJavaObject { WindowInsets OnApplyWindowInsets(View v, WindowInsets insets); }
    public class LongClickEventArgs : EventArgs
    {
        public LongClickEventArgs(bool handled) { Handled = handled; }
        public bool Handled { get; set; }
    }
    public class FocusChangeEventArgs : EventArgs
    {
        public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
        public bool HasFocus { get; }
    }
    public class TouchEventArgs : EventArgs
    {
        public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
        public bool Handled { get; set; }
        public MotionEvent Event { get; }
    }
    public static class MeasureSpec
    {
        public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => size | (int)mode;
    }
}
public abstract class ViewGroup : View, IViewParent
{
    readonly List<View> children = new();
    protected ViewGroup(Context context) : base(context) { }
    protected ViewGroup(Context context, IAttributeSet attrs) : base(context) { }
    protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
    protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context) { }

    public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;
    public virtual LayoutTransition LayoutTransition { get; set; }
    public virtual int ChildCount => children.Count;
    public virtual View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
    public virtual int IndexOfChild(View child) => children.IndexOf(child);
    public IEnumerable<View> Children => children;
    public virtual void AddView(View child) => AddView(child, -1);
    public virtual void AddView(View child, ViewGroup.LayoutParams layoutParams) { child.LayoutParameters = layoutParams; AddView(child, -1); }
    public virtual void AddView(View child, int index, ViewGroup.LayoutParams layoutParams) { child.LayoutParameters = layoutParams; AddView(child, index); }
    public virtual void AddView(View child, int width, int height) => AddView(child, new LayoutParams(width, height));
    public virtual void AddView(View child, int index)
    {
        if (child.Parent != null) throw new global::Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
        if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
        child.Parent = this;
        OnViewAdded(child);
        ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
    }
    public virtual void RemoveView(View view)
    {
        if (!children.Remove(view)) return;
        if (view.HasFocus) view.FindFocus()?.ClearFocus();
        view.Parent = null;
        OnViewRemoved(view);
    }
    public virtual void RemoveViewAt(int index) => RemoveView(GetChildAt(index));
    public virtual void RemoveAllViews() { foreach (var c in children.ToList()) RemoveView(c); }
    public virtual void OnViewAdded(View child) { }
    public virtual void OnViewRemoved(View child) { }
    internal bool IsAncestorOf(View view) { for (var p = view.Parent; p != null; p = (p as View)?.Parent) if (p == this) return true; return false; }
    protected internal override View FindViewTraversal(int id)
    {
        if (Id == id) return this;
        foreach (var c in children) if (c.FindViewTraversal(id) is { } found) return found;
        return null;
    }
    public override View FindViewWithTag(Object tag) => base.FindViewWithTag(tag) ?? children.Select(c => c.FindViewWithTag(tag)).FirstOrDefault(v => v != null);

    public class ChildViewAddedEventArgs : EventArgs
    {
        public ChildViewAddedEventArgs(View parent, View child) { Parent = parent; Child = child; }
        public View Parent { get; }
        public View Child { get; }
    }
    public class LayoutParams : Object
    {
        public const int MatchParent = -1;
        public const int WrapContent = -2;
        public LayoutParams(int width, int height) { Width = width; Height = height; }
        public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
        public virtual int Width { get; set; }
        public virtual int Height { get; set; }
    }
    public class MarginLayoutParams : LayoutParams
    {
        public MarginLayoutParams(int width, int height) : base(width, height) { }
        public MarginLayoutParams(LayoutParams source) : base(source) { }
        public virtual int LeftMargin { get; set; }
        public virtual int TopMargin { get; set; }
        public virtual int RightMargin { get; set; }
        public virtual int BottomMargin { get; set; }
        public virtual int MarginStart { get => LeftMargin; set => LeftMargin = value; }
        public virtual int MarginEnd { get => RightMargin; set => RightMargin = value; }
        public virtual void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
    }
}
/// <summary>Builds the view tree of a layout resource from its XML (see ResourceTable).</summary>
public class LayoutInflater : Object
{
    const string AndroidNs = "http://schemas.android.com/apk/res/android";
    static readonly Dictionary<string, Type> types = new();
    /// <summary>The framework ids (android:id/…) that layouts and the stand-in's own views use.</summary>
    public static readonly IReadOnlyDictionary<string, int> AndroidIds = new Dictionary<string, int>() { ["content"] = 16908290, ["input"] = 16908297, ["text1"] = 16908308, ["text2"] = 16908309, ["list"] = 16908298, ["empty"] = 16908292, ["home"] = 16908332, ["title"] = 16908310, ["icon"] = 16908294, ["button1"] = 16908313, ["button2"] = 16908314, ["button3"] = 16908315, ["message"] = 16908299, ["progress"] = 16908301 };
    protected LayoutInflater(Context context) { Context = context; }
    public Context Context { get; }
    public static LayoutInflater From(Context context) => new LayoutInflater(context);
    public static LayoutInflater FromContext(Context context) => From(context);
    public virtual LayoutInflater CloneInContext(Context newContext) => From(newContext);
    public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
    public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
    {
        var xml = ResourceTable.Xml(resource);
        if (xml.Name.LocalName == "merge")
        {
            if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
            AddChildren(xml, root);
            return root;
        }
        var view = Create(xml);
        // LayoutParamsOf always builds MarginLayoutParams from layout_width and layout_height,
        // with zero margins, whatever the root's type. On Android, the root's GenerateLayoutParams
        // reads these attributes, including the margins.
        if (root != null) view.LayoutParameters = LayoutParamsOf(xml);
        if (attachToRoot && root != null) { root.AddView(view); return root; }
        return view;
    }

    View Create(XElement e)
    {
        var view = Construct(ViewType(e.Name.LocalName), e);
        foreach (var a in e.Attributes().Where(a => a.Name.NamespaceName == AndroidNs))
        {
            var value = a.Value;
            switch (a.Name.LocalName)
            {
                case "id": view.Id = IdOf(value); break;
                case "visibility": view.Visibility = value switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible }; break;
                case "enabled": view.Enabled = value == "true"; break;
                case "elevation": view.Elevation = ResourceTable.ParseDimension(value, new DisplayMetrics()); break;
                case "animateLayoutChanges" when view is ViewGroup g: g.LayoutTransition = value == "true" ? new LayoutTransition() : null; break;
                case "tag": view.Tag = new global::Java.Lang.String(ResourceTable.Text(value)); break;
                case "text" when view is global::Android.Widget.TextView t: t.Text = ResourceTable.Text(value); break;
                case "hint" when view is global::Android.Widget.TextView t: t.Hint = ResourceTable.Text(value); break;
                case "hint" when view is global::Google.Android.Material.TextField.TextInputLayout l: l.Hint = ResourceTable.Text(value); break;
                case "checked" when view is global::Android.Widget.CompoundButton c: c.Checked = value == "true"; break;
                case "animateLayoutChanges" when view is ViewGroup g && value == "true": g.LayoutTransition = new LayoutTransition(); break;
            }
        }
        if (view is ViewGroup group) AddChildren(e, group);
        view.FinishInflate();
        return view;
    }

    void AddChildren(XElement parent, ViewGroup group)
    {
        foreach (var child in parent.Elements())
        {
            if (child.Name.LocalName == "include")
            {
                var layout = (string)child.Attribute("layout");
                var id = ResourceTable.Id("layout", layout.Split('/')[1]);
                var before = group.ChildCount;
                Inflate(id, group, true);
                // The include's android:id is applied only when exactly one view was added. Any
                // layout_* attributes on the include are ignored, whereas Android lets them
                // override the included root's values.
                if (child.Attribute(XName.Get("id", AndroidNs)) is { } includeId && group.ChildCount == before + 1) group.GetChildAt(before).Id = IdOf(includeId.Value);
            }
            else if (child.Name.LocalName is "requestFocus" or "tag") { }
            else group.AddView(Create(child), LayoutParamsOf(child));
        }
    }

    /// <summary>layout_width/layout_height (match_parent, wrap_content or a dimension) as the parent gives them.</summary>
    static ViewGroup.MarginLayoutParams LayoutParamsOf(XElement e)
    {
        int Size(string name) => (string)e.Attribute(XName.Get(name, AndroidNs)) switch
        {
            null or "wrap_content" => ViewGroup.LayoutParams.WrapContent,
            "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            var d => (int)ResourceTable.ParseDimension(d, new DisplayMetrics()),
        };
        return new ViewGroup.MarginLayoutParams(Size("layout_width"), Size("layout_height"));
    }

    static int IdOf(string value)
    {
        var name = value.Split('/')[1];
        return value.Contains("android:") ? AndroidIds.TryGetValue(name, out var a) ? a : 0 : ResourceTable.Id("id", name);
    }

    View Construct(Type type, XElement e)
    {
        var attrs = new global::Android.Util.XmlAttributeSet(e);
        // When a view has no (Context, IAttributeSet) constructor, the stub falls back to one
        // taking only a Context. Android's inflater requires the two-argument constructor.
        var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
        if (withAttrs != null) return (View)withAttrs.Invoke(new object[] { Context, attrs });
        return (View)(type.GetConstructor(new[] { typeof(Context) }) ?? throw new InflateException("No view constructor on " + type)).Invoke(new object[] { Context });
    }

    /// <summary>C# full names first (app views), then Java names mapped to their C# namespaces (matched ignoring case: androidx.recyclerview → AndroidX.RecyclerView).</summary>
    static Type ViewType(string name)
    {
        lock (types)
        {
            if (types.TryGetValue(name, out var known)) return known;
            var candidates = new List<string>();
            if (name.Contains('.'))
            {
                candidates.Add(name);
                var parts = name.Split('.');
                string Pascal(string s) => char.ToUpperInvariant(s[0]) + s[1..];
                var ns = string.Join(".", parts[..^1].Select(Pascal));
                if (name.StartsWith("com.google.android.material.")) ns = "Google.Android.Material." + string.Join(".", parts[4..^1].Select(Pascal));
                candidates.Add(ns + "." + parts[^1]);
            }
            else candidates.AddRange(new[] { "Android.Widget." + name, "Android.Views." + name, "Android.Webkit." + name });
            var type = candidates.Select(Find).FirstOrDefault(t => t != null) ?? throw new InflateException("Binary XML file: Error inflating class " + name);
            return types[name] = type;
        }
    }

    static Type Find(string fullName)
    {
        foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            if (asm.GetType(fullName, false, true) is { } t) return t;
        var dot = fullName.LastIndexOf('.');
        for (var ns = dot < 0 ? "" : fullName[..dot]; ns.Length > 0; ns = ns.Contains('.') ? ns[..ns.LastIndexOf('.')] : "")
        {
            try { if (Assembly.Load(ns).GetType(fullName, false, true) is { } t) return t; }
            catch (IOException) { }
        }
        return null;
    }
}
public class InflateException : global::Java.Lang.RuntimeException
{
    public InflateException(string message) : base(message) { }
}
public class MenuInflater : Object
{
    readonly Context context;
    public MenuInflater(Context context) { this.context = context; }
    /// <summary>Adds the &lt;item android:id android:title&gt; entries of a menu resource.</summary>
    public virtual void Inflate(int menuRes, IMenu menu)
    {
        XNamespace android = "http://schemas.android.com/apk/res/android";
        foreach (var item in ResourceTable.Xml(menuRes).Descendants("item"))
        {
            var id = (string)item.Attribute(android + "id");
            var added = menu.Add(0, id == null ? 0 : ResourceTable.Id("id", id.Split('/')[1]), 0, ResourceTable.Text((string)item.Attribute(android + "title")));
            if ((string)item.Attribute(android + "visible") == "false") added.SetVisible(false);
            if ((string)item.Attribute(android + "enabled") == "false") added.SetEnabled(false);
        }
    }
}
public interface IMenu : global::Android.Runtime.IJavaObject
{
    int Size();
    IMenuItem GetItem(int index);
    IMenuItem FindItem(int id);
    IMenuItem Add(int groupId, int itemId, int order, string title);
    void Clear();
    bool PerformIdentifierAction(int id, int flags);
}
public interface IMenuItem : global::Android.Runtime.IJavaObject
{
    int ItemId { get; }
    string TitleFormatted { get; }
    bool IsEnabled { get; }
    bool IsVisible { get; }
    IMenuItem SetEnabled(bool enabled);
    IMenuItem SetVisible(bool visible);
    IMenuItem SetTitle(global::Java.Lang.ICharSequence title);
    IMenuItem SetIcon(int iconRes);
}
public static class IMenuItemExtensions
{
    public static IMenuItem SetTitle(this IMenuItem item, string title) => item.SetTitle(new global::Java.Lang.String(title));
}
public abstract class InputEvent : Object { }
public class MotionEvent : InputEvent
{
    float x, y;
    /// <summary>
    /// The times and meta state are dropped. Only the action and position are kept.
    /// </summary>
    public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent { Action = action, x = x, y = y };
    public virtual MotionEventActions Action { get; set; }
    public virtual float GetX() => x;
    public virtual float GetY() => y;
    /// <summary>
    /// Raw coordinates equal the view-relative ones here. On Android, raw values are screen
    /// coordinates.
    /// </summary>
    public virtual float RawX => x;
    public virtual float RawY => y;
}
public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }
public class KeyEvent : InputEvent { }
public class Display : Object
{
    public virtual void GetMetrics(DisplayMetrics outMetrics) { var m = new DisplayMetrics(); outMetrics.WidthPixels = m.WidthPixels; outMetrics.HeightPixels = m.HeightPixels; outMetrics.Density = m.Density; }
}
public interface IWindowManager : global::Android.Runtime.IJavaObject
{
    WindowMetrics CurrentWindowMetrics { get; }
    Display DefaultDisplay { get; }
}
public class WindowManager : Object, IWindowManager
{
    public WindowMetrics CurrentWindowMetrics => new WindowMetrics();
    public Display DefaultDisplay => new Display();
}
public class WindowMetrics : Object
{
    public virtual Rect Bounds { get { var m = new DisplayMetrics(); return new Rect(0, 0, m.WidthPixels, m.HeightPixels); } }
}
/// <summary>A window: its decor view holds the content frame (android:id/content).</summary>
public class Window : Object
{
    public Window(Context context)
    {
        DecorView = new global::Android.Widget.FrameLayout(context);
        DecorView.AddView(new global::Android.Widget.FrameLayout(context) { Id = global::Android.Resource.Id.Content });
    }
    public global::Android.Widget.FrameLayout DecorView { get; }
    public virtual WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
    public virtual WindowManagerFlags Flags { get; private set; }
    public virtual SoftInput SoftInputMode { get; private set; }
    /// <summary>
    /// This call, SetDecorFitsSystemWindows, SetDimAmount, SetLayout and SetStatusBarColor have no
    /// effect.
    /// </summary>
    public virtual void SetBackgroundDrawable(Drawable drawable) { }
    public virtual void SetDecorFitsSystemWindows(bool decorFitsSystemWindows) { }
    public virtual void SetDimAmount(float amount) { }
    public virtual void SetLayout(int width, int height) { }
    public virtual void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
    public virtual void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
    public virtual void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    public virtual void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    public virtual void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
    public virtual View FindViewById(int id) => DecorView.FindViewById(id);
    public virtual void SetStatusBarColor(Color color) { }
}
public class WindowManagerLayoutParams : ViewGroup.LayoutParams
{
    public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
    public virtual GravityFlags Gravity { get; set; }
    public virtual float DimAmount { get; set; }
}
[Flags]
public enum WindowManagerFlags { Secure = 8192 }
public enum WindowFeatures { NoTitle = 1 }
public class WindowInsets : Object
{
    /// <summary>
    /// An empty Insets is returned for every type mask. No bars or keyboard are ever reported.
    /// </summary>
    public virtual Insets GetInsets(int typeMask) => new Insets();
    public static class Type
    {
        public static int SystemBars() => 7;
        public static int Ime() => 8;
    }
}
public class ViewTreeObserver : Object
{
    readonly List<IOnGlobalLayoutListener> listeners = new();
    EventHandler globalLayout;
    /// <summary>Handlers hear one layout pass, on the main queue after they subscribe.</summary>
    public event EventHandler GlobalLayout { add { globalLayout += value; MainQueue.Post(() => { if (globalLayout != null && globalLayout.GetInvocationList().Contains(value)) value(this, EventArgs.Empty); }); } remove => globalLayout -= value; }
    public virtual void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { listeners.Add(listener); MainQueue.Post(() => { if (listeners.Contains(listener)) listener.OnGlobalLayout(); }); }
    public virtual void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => listeners.Remove(listener);
    public virtual void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener listener) => listeners.Remove(listener);
    public interface IOnGlobalLayoutListener : global::Android.Runtime.IJavaObject { void OnGlobalLayout(); }
}
/// <summary>Animations finish on the main queue: the end values are set and the end action runs.</summary>
public class ViewPropertyAnimator : Object
{
    readonly View view;
    readonly List<Action<View>> changes = new();
    IRunnable endAction;
    bool done;
    /// <summary>
    /// Every Animate call builds a new animator, whereas Android returns the view's single cached
    /// one. Duration, start delay and interpolator are ignored.
    /// </summary>
    internal ViewPropertyAnimator(View view) { this.view = view; MainQueue.Post(Start); }
    ViewPropertyAnimator Change(Action<View> change) { changes.Add(change); return this; }
    public virtual ViewPropertyAnimator Alpha(float value) => Change(v => v.Alpha = value);
    public virtual ViewPropertyAnimator TranslationX(float value) => Change(v => v.TranslationX = value);
    public virtual ViewPropertyAnimator TranslationY(float value) => Change(v => v.TranslationY = value);
    public virtual ViewPropertyAnimator ScaleX(float value) => Change(v => v.ScaleX = value);
    public virtual ViewPropertyAnimator ScaleY(float value) => Change(v => v.ScaleY = value);
    public virtual ViewPropertyAnimator Rotation(float value) => Change(v => v.Rotation = value);
    public virtual ViewPropertyAnimator SetDuration(long duration) => this;
    public virtual ViewPropertyAnimator SetStartDelay(long delay) => this;
    public virtual ViewPropertyAnimator SetInterpolator(global::Android.Views.Animations.IInterpolator interpolator) => this;
    public virtual ViewPropertyAnimator WithEndAction(IRunnable runnable) { endAction = runnable; return this; }
    public virtual void Start()
    {
        if (done) return;
        done = true;
        foreach (var c in changes) c(view);
        endAction?.Run();
    }
    public virtual void Cancel() => done = true;
}
/// <summary>Inflates its layout in its place on Inflate().</summary>
public class ViewStub : View
{
    public ViewStub(Context context) : base(context) { }
    public ViewStub(Context context, IAttributeSet attrs) : base(context) { }
    public virtual int LayoutResource { get; set; }
    public virtual int InflatedId { get; set; } = -1;
    public virtual View Inflate()
    {
        // When the stub has no parent, this cast yields null and the next call throws
        // NullReferenceException. Android throws IllegalStateException instead.
        var parent = (ViewGroup)Parent;
        var index = parent.IndexOfChild(this);
        var view = LayoutInflater.From(Context).Inflate(LayoutResource, parent, false);
        if (InflatedId != -1) view.Id = InflatedId;
        parent.RemoveView(this);
        // The inflated view keeps the layout params read from its own XML. Android adds it with
        // the stub's layout params when the stub has them.
        parent.AddView(view, index);
        return view;
    }
}
public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
public enum FeedbackConstants { KeyboardTap = 3 }
public enum FocusSearchDirection { Down = 130 }
[Flags]
public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80, Start = 8388611, End = 8388613 }
public enum MeasureSpecMode { Unspecified = 0 }
[Flags]
public enum SoftInput { StateAlwaysVisible = 5, AdjustResize = 16, AdjustNothing = 48 }
public enum TextAlignment { Center = 4 }
