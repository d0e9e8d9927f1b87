// Stand-in for Google Material Components: Google.Android.Material.*, only the members the app calls.
namespace Google.Android.Material.AppBar
{
    public class MaterialToolbar : global::AndroidX.AppCompat.Widget.Toolbar
    {
        public MaterialToolbar(global::Android.Content.Context context) : base(context) { }
        public MaterialToolbar(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}
namespace Google.Android.Material.Badge
{
    using Canvas = global::Android.Graphics.Canvas;
    using ColorFilter = global::Android.Graphics.ColorFilter;
    using View = global::Android.Views.View;

    public class BadgeDrawable : global::Android.Graphics.Drawables.Drawable
    {
        public static BadgeDrawable Create(global::Android.Content.Context context) => new();
        public virtual int BackgroundColor { get; set; }
        public virtual int Number { get; set; }
        public virtual bool IsVisible { get; private set; } = true;
        public virtual void SetVisible(bool visible) => IsVisible = visible;
        public override int Opacity => -3;
        /// <summary>
        /// Draws nothing in this stub, unlike Material, which paints the badge and its number on
        /// the canvas.
        /// </summary>
        public override void Draw(Canvas canvas) { }
        public override void SetAlpha(int alpha) => Alpha = alpha;
        public override void SetColorFilter(ColorFilter colorFilter) { }
    }
    public class BadgeUtils : global::Java.Lang.Object
    {
        internal static readonly System.Runtime.CompilerServices.ConditionalWeakTable<View, BadgeDrawable> Badges = new();
        /// <summary>
        /// Only records the badge for the anchor here, unlike Material, which also draws it over
        /// the anchor.
        /// </summary>
        public static void AttachBadgeDrawable(BadgeDrawable badgeDrawable, View anchor) => Badges.AddOrUpdate(anchor, badgeDrawable);
        public static void DetachBadgeDrawable(BadgeDrawable badgeDrawable, View anchor) => Badges.Remove(anchor);
    }
}
namespace Google.Android.Material.BottomSheet
{
    using Context = global::Android.Content.Context;

    public class BottomSheetBehavior : global::AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.Behavior
    {
        public const int StateExpanded = 3, StateCollapsed = 4, StateHidden = 5;
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<global::Java.Lang.Object, BottomSheetBehavior> behaviors = new();
        /// <summary>
        /// Any object gets a behavior here, created on the first call and kept per object, unlike
        /// Material, which throws when the view has no BottomSheetBehavior in its CoordinatorLayout
        /// layout params.
        /// </summary>
        public static BottomSheetBehavior From(global::Java.Lang.Object view) => behaviors.GetValue(view, _ => new BottomSheetBehavior());
        public virtual int State { get; set; } = StateCollapsed;
        public virtual bool Draggable { get; set; } = true;
        public virtual int PeekHeight { get; set; }
        public virtual bool SkipCollapsed { get; set; }
    }
    public class BottomSheetDialog : global::AndroidX.AppCompat.App.AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context) { }
        public BottomSheetDialog(Context context, int theme) : base(context, theme) { }
    }
    public class BottomSheetDialogFragment : global::AndroidX.AppCompat.App.AppCompatDialogFragment
    {
        public override global::Android.App.Dialog OnCreateDialog(global::Android.OS.Bundle savedInstanceState) => new BottomSheetDialog(RequireContext(), Theme);
    }
}
namespace Google.Android.Material.Button
{
    public class MaterialButton : global::AndroidX.AppCompat.Widget.AppCompatButton
    {
        public MaterialButton(global::Android.Content.Context context) : base(context) { }
        public MaterialButton(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public virtual int StrokeWidth { get; set; }
        public virtual global::Android.Content.Res.ColorStateList StrokeColor { get; set; }
        public virtual void SetStrokeColorResource(int strokeColorResourceId) => StrokeColor = global::AndroidX.Core.Content.ContextCompat.GetColorStateList(Context, strokeColorResourceId);
        public virtual int IconResource { get; set; }
    }
}
namespace Google.Android.Material.Card
{
    public class MaterialCardView : global::AndroidX.CardView.Widget.CardView
    {
        public MaterialCardView(global::Android.Content.Context context) : base(context) { }
        public MaterialCardView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public virtual int StrokeColor { get; set; }
        public virtual int StrokeWidth { get; set; }
        public virtual void SetStrokeColor(global::Android.Content.Res.ColorStateList strokeColor) => StrokeColor = strokeColor.DefaultColor;
    }
}
namespace Google.Android.Material.CheckBox
{
    public class MaterialCheckBox : global::AndroidX.AppCompat.Widget.AppCompatCheckBox
    {
        public MaterialCheckBox(global::Android.Content.Context context) : base(context) { }
        public MaterialCheckBox(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}
namespace Google.Android.Material.DatePicker
{
    public interface IMaterialPickerOnPositiveButtonClickListener : global::Android.Runtime.IJavaObject
    {
        void OnPositiveButtonClick(global::Java.Lang.Object selection);
    }
}
namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : global::Google.Android.Material.Internal.VisibilityAwareImageButton
    {
        public FloatingActionButton(global::Android.Content.Context context) : base(context) { }
        public FloatingActionButton(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Show and Hide switch visibility at once in this stub, unlike Material, which animates
        /// the button in and out.
        /// </summary>
        public virtual void Show() => Visibility = global::Android.Views.ViewStates.Visible;
        public virtual void Hide() => Visibility = global::Android.Views.ViewStates.Gone;
    }
}
namespace Google.Android.Material.Internal
{
    public class VisibilityAwareImageButton : global::Android.Widget.ImageButton
    {
        public VisibilityAwareImageButton(global::Android.Content.Context context) : base(context) { }
        public VisibilityAwareImageButton(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
    public class ScrimInsetsFrameLayout : global::Android.Widget.FrameLayout
    {
        public ScrimInsetsFrameLayout(global::Android.Content.Context context) : base(context) { }
        public ScrimInsetsFrameLayout(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}
namespace Google.Android.Material.Navigation
{
    using Context = global::Android.Content.Context;
    using IAttributeSet = global::Android.Util.IAttributeSet;
    using IMenu = global::Android.Views.IMenu;
    using IMenuItem = global::Android.Views.IMenuItem;
    using MenuBuilder = global::AndroidX.AppCompat.View.Menu.MenuBuilder;
    using View = global::Android.Views.View;

    /// <summary>Items from its app:menu; tapping one (Menu.PerformIdentifierAction) selects it, or reselects the selected one.</summary>
    public abstract class NavigationBarView : global::Android.Widget.FrameLayout
    {
        readonly MenuBuilder menu;
        int selected;
        protected NavigationBarView(Context context, IAttributeSet attrs) : base(context)
        {
            menu = new MenuBuilder(OnItem);
            if (attrs?.GetAttributeValue(null, "menu") is { } m) new global::Android.Views.MenuInflater(context).Inflate(global::Android.Content.Res.ResourceTable.Id("menu", m.Split('/')[1]), menu);
            selected = menu.Size() > 0 ? menu.GetItem(0).ItemId : 0;
        }
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<ItemReselectedEventArgs> ItemReselected;
        public virtual IMenu Menu => menu;
        public virtual int SelectedItemId { get => selected; set => menu.PerformIdentifierAction(value, 0); }
        public virtual global::Android.Content.Res.ColorStateList ItemIconTintList { get; set; }
        bool OnItem(IMenuItem item)
        {
            // With no ItemReselected handler, a tap on the selected item still raises nothing
            // here, unlike Material, which then falls back to the item selected listener.
            if (item.ItemId == selected) { ItemReselected?.Invoke(this, new ItemReselectedEventArgs(item)); return true; }
            var args = new ItemSelectedEventArgs(true, item);
            ItemSelected?.Invoke(this, args);
            if (args.Handled) selected = item.ItemId;
            return args.Handled;
        }
        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
        public class ItemReselectedEventArgs : EventArgs
        {
            public ItemReselectedEventArgs(IMenuItem item) { Item = item; }
            public IMenuItem Item { get; }
        }
    }
    /// <summary>A drawer's menu (app:menu) and header (app:headerLayout); its background is a MaterialShapeDrawable.</summary>
    public class NavigationView : global::Google.Android.Material.Internal.ScrimInsetsFrameLayout
    {
        readonly List<View> headers = new();
        public NavigationView(Context context) : this(context, null) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Background = new global::Google.Android.Material.Shape.MaterialShapeDrawable(new global::Google.Android.Material.Shape.ShapeAppearanceModel());
            Menu = new MenuBuilder(item => { var args = new NavigationItemSelectedEventArgs(true, item); NavigationItemSelected?.Invoke(this, args); return args.Handled; });
            if (attrs?.GetAttributeValue(null, "menu") is { } m) new global::Android.Views.MenuInflater(context).Inflate(global::Android.Content.Res.ResourceTable.Id("menu", m.Split('/')[1]), Menu);
            if (attrs?.GetAttributeValue(null, "headerLayout") is { } h) InflateHeaderView(global::Android.Content.Res.ResourceTable.Id("layout", h.Split('/')[1]));
        }
        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
        public virtual IMenu Menu { get; }
        public virtual int HeaderCount => headers.Count;
        public virtual View GetHeaderView(int index) => index < headers.Count ? headers[index] : null;
        public virtual View InflateHeaderView(int res) { var v = global::Android.Views.LayoutInflater.From(Context).Inflate(res, this, false); headers.Add(v); AddView(v, 0); return v; }
        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }
}
namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : global::Google.Android.Material.Navigation.NavigationBarView
    {
        public BottomNavigationView(global::Android.Content.Context context) : base(context, null) { }
        public BottomNavigationView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}
namespace Google.Android.Material.ProgressIndicator
{
    public class CircularProgressIndicator : global::Android.Widget.ProgressBar
    {
        public CircularProgressIndicator(global::Android.Content.Context context) : base(context) { }
        public CircularProgressIndicator(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}
namespace Google.Android.Material.Shape
{
    using ColorStateList = global::Android.Content.Res.ColorStateList;

    public class CornerFamily : global::Java.Lang.Object
    {
        public const int Rounded = 0;
        public const int Cut = 1;
    }
    public class ShapeAppearanceModel : global::Java.Lang.Object
    {
        internal readonly float[] Corners = new float[4];
        public virtual Builder ToBuilder() => new(this);
        public class Builder : global::Java.Lang.Object
        {
            readonly float[] corners;
            internal Builder(ShapeAppearanceModel model) { corners = (float[])model.Corners.Clone(); }
            /// <summary>
            /// cornerFamily is ignored by every setter here, unlike Material, which stores a
            /// rounded or cut corner treatment; only the sizes are kept.
            /// </summary>
            public virtual Builder SetAllCorners(int cornerFamily, float cornerSize) { Array.Fill(corners, cornerSize); return this; }
            public virtual Builder SetTopLeftCorner(int cornerFamily, float cornerSize) { corners[0] = cornerSize; return this; }
            public virtual Builder SetTopRightCorner(int cornerFamily, float cornerSize) { corners[1] = cornerSize; return this; }
            public virtual Builder SetBottomRightCorner(int cornerFamily, float cornerSize) { corners[2] = cornerSize; return this; }
            public virtual Builder SetBottomLeftCorner(int cornerFamily, float cornerSize) { corners[3] = cornerSize; return this; }
            public virtual ShapeAppearanceModel Build() { var m = new ShapeAppearanceModel(); corners.CopyTo(m.Corners, 0); return m; }
        }
    }
    public class MaterialShapeDrawable : global::Android.Graphics.Drawables.Drawable
    {
        public MaterialShapeDrawable() : this(new ShapeAppearanceModel()) { }
        public MaterialShapeDrawable(ShapeAppearanceModel shapeAppearanceModel) { ShapeAppearanceModel = shapeAppearanceModel; }
        public virtual ShapeAppearanceModel ShapeAppearanceModel { get; set; }
        public virtual ColorStateList FillColor { get; set; }
        public virtual ColorStateList StrokeColor { get; set; }
        public virtual float StrokeWidth { get; set; }
        public override int Opacity => -3;
        /// <summary>
        /// Draws nothing here, unlike Material, which fills and strokes the shape.
        /// </summary>
        public override void Draw(global::Android.Graphics.Canvas canvas) { }
        public override void SetAlpha(int alpha) => Alpha = alpha;
        public override void SetColorFilter(global::Android.Graphics.ColorFilter colorFilter) { }
    }
}
namespace Google.Android.Material.Snackbar
{
    using View = global::Android.Views.View;

    public class BaseTransientBottomBar : global::Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;
        public virtual View View { get; protected set; }
        public virtual int Duration { get; set; }
        public virtual void Show() { }
        public virtual void Dismiss() { }
    }
    /// <summary>Shown texts go to Shown.Snackbars; its action is a button in its view.</summary>
    public class Snackbar : BaseTransientBottomBar
    {
        readonly global::Android.Widget.TextView text;
        Snackbar(View anchor, string message)
        {
            var layout = new global::Android.Widget.LinearLayout(anchor.Context);
            text = new global::Android.Widget.TextView(anchor.Context) { Text = message };
            layout.AddView(text);
            View = layout;
        }
        /// <summary>
        /// Accepts any view here, unlike Material, which throws when no suitable parent, such as a
        /// CoordinatorLayout or the content frame, is found above it.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration) => new(view, text) { Duration = duration };
        public static Snackbar Make(View view, int resId, int duration) => Make(view, view.Context.GetString(resId), duration);
        public virtual string Text => text.Text;
        public virtual global::Android.Widget.Button ActionView { get; private set; }
        public virtual Snackbar SetAction(string text, Action<View> listener)
        {
            ActionView = new global::Android.Widget.Button(View.Context) { Text = text };
            ActionView.Click += (s, e) => { listener?.Invoke(ActionView); Dismiss(); };
            ((global::Android.Views.ViewGroup)View).AddView(ActionView);
            return this;
        }
        /// <summary>
        /// The color is ignored in this stub.
        /// </summary>
        public virtual Snackbar SetActionTextColor(int color) => this;
        public virtual Snackbar SetText(string message) { text.Text = message; return this; }
        /// <summary>
        /// Records the text and LastShown but displays nothing, and Dismiss is empty, unlike
        /// Material, which shows the bar and hides it after its duration or on dismissal.
        /// </summary>
        public override void Show() { lock (global::Android.App.Shown.Snackbars) global::Android.App.Shown.Snackbars.Add(Text); LastShown = this; }
        /// <summary>The last snackbar shown, so that its action can be pressed.</summary>
        public static Snackbar LastShown { get; private set; }
    }
}
namespace Google.Android.Material.SwitchMaterial
{
    public class SwitchMaterial : global::AndroidX.AppCompat.Widget.SwitchCompat
    {
        public SwitchMaterial(global::Android.Content.Context context) : base(context) { }
        public SwitchMaterial(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}
namespace Google.Android.Material.Tabs
{
    using Context = global::Android.Content.Context;
    using IAttributeSet = global::Android.Util.IAttributeSet;
    using View = global::Android.Views.View;

    /// <summary>A tab written in a layout as a child of its TabLayout.</summary>
    public class TabItem : View
    {
        public TabItem(Context context, IAttributeSet attrs) : base(context) { Text = attrs?.GetAttributeValue(null, "text") is { } t ? global::Android.Content.Res.ResourceTable.Text(t) : null; }
        public string Text { get; }
    }
    /// <summary>Its tabs come from TabItem children or NewTab/AddTab; Tab.Select (a tap) raises TabSelected, TabUnselected or TabReselected.</summary>
    public class TabLayout : global::Android.Widget.HorizontalScrollView
    {
        readonly List<Tab> tabs = new();
        Tab selected;
        public TabLayout(Context context) : base(context) { }
        /// <summary>
        /// The attributes are ignored here, so tab styling and modes set in a layout have no
        /// effect.
        /// </summary>
        public TabLayout(Context context, IAttributeSet attrs) : base(context) { }
        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public event EventHandler<TabUnselectedEventArgs> TabUnselected;
        public event EventHandler<TabReselectedEventArgs> TabReselected;
        public virtual int TabCount => tabs.Count;
        public virtual int SelectedTabPosition => selected?.Position ?? -1;
        public virtual Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
        public virtual Tab NewTab() => new(this);
        /// <summary>
        /// Selects the first tab without raising TabSelected, unlike Material, which selects it
        /// through the usual path and notifies listeners.
        /// </summary>
        public virtual void AddTab(Tab tab) { tab.Position = tabs.Count; tabs.Add(tab); if (selected == null) selected = tab; }
        public virtual void SelectTab(Tab tab)
        {
            if (tab == selected) { TabReselected?.Invoke(this, new TabReselectedEventArgs(tab)); return; }
            var old = selected;
            selected = tab;
            if (old != null) TabUnselected?.Invoke(this, new TabUnselectedEventArgs(old));
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
        }
        public override void OnViewAdded(View child)
        {
            if (child is not TabItem item) return;
            RemoveView(item);
            AddTab(NewTab().SetText(item.Text));
        }
        public class Tab : global::Java.Lang.Object
        {
            readonly TabLayout parent;
            internal Tab(TabLayout parent) { this.parent = parent; }
            public virtual int Position { get; internal set; } = -1;
            public virtual string Text { get; private set; }
            public virtual View CustomView { get; private set; }
            public virtual bool IsSelected => parent.selected == this;
            public virtual global::Google.Android.Material.Badge.BadgeDrawable Badge { get; private set; }
            public virtual global::Google.Android.Material.Badge.BadgeDrawable OrCreateBadge => Badge ??= global::Google.Android.Material.Badge.BadgeDrawable.Create(parent.Context);
            public virtual void RemoveBadge() => Badge = null;
            public virtual Tab SetText(string text) { Text = text; return this; }
            /// <summary>
            /// The custom view is added to the TabLayout itself, unlike Material, which places it
            /// inside the tab's own view.
            /// </summary>
            public virtual Tab SetCustomView(View view) { CustomView = view; if (view != null && view.Parent == null) parent.AddView(view); return this; }
            public virtual Tab SetCustomView(int layoutResId) => SetCustomView(global::Android.Views.LayoutInflater.From(parent.Context).Inflate(layoutResId, parent, false));
            public virtual void Select() => parent.SelectTab(this);
        }
        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }
        public class TabUnselectedEventArgs : TabSelectedEventArgs { public TabUnselectedEventArgs(Tab tab) : base(tab) { } }
        public class TabReselectedEventArgs : TabSelectedEventArgs { public TabReselectedEventArgs(Tab tab) : base(tab) { } }
    }
}
namespace Google.Android.Material.TextField
{
    using Context = global::Android.Content.Context;
    using EditText = global::Android.Widget.EditText;
    using IAttributeSet = global::Android.Util.IAttributeSet;

    /// <summary>Wraps the EditText inside it: its hint, error and placeholder, and enables it with itself.</summary>
    public class TextInputLayout : global::Android.Widget.LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual EditText EditText => Children.OfType<EditText>().FirstOrDefault() ?? Children.OfType<global::Android.Views.ViewGroup>().Select(g => g.Children.OfType<EditText>().FirstOrDefault()).FirstOrDefault(e => e != null);
        public override bool Enabled { get => base.Enabled; set { base.Enabled = value; if (EditText != null) EditText.Enabled = value; } }
        public virtual string Hint { get; set; }
        public virtual string Error { get => error; set { error = value; if (!string.IsNullOrEmpty(value)) ErrorEnabled = true; } }
        string error;
        public virtual bool ErrorEnabled { get; set; }
        public virtual string HelperText { get; set; }
        public virtual string PlaceholderText { get; set; }
        public virtual bool HintEnabled { get; set; } = true;
        /// <summary>As on Android, an EditText's own hint moves up to the layout.</summary>
        public override void OnViewAdded(global::Android.Views.View child)
        {
            if (child is EditText e && !string.IsNullOrEmpty(e.Hint) && Hint == null) { Hint = e.Hint; e.Hint = null; }
        }
    }
    public class TextInputEditText : global::AndroidX.AppCompat.Widget.AppCompatEditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
    public class MaterialAutoCompleteTextView : global::AndroidX.AppCompat.Widget.AppCompatAutoCompleteTextView
    {
        public MaterialAutoCompleteTextView(Context context) : base(context) { }
        public MaterialAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
