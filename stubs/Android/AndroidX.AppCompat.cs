// Stand-in for AndroidX: AndroidX.AppCompat.* (App, Widget, View.Menu, Content.Res), only the members the app calls.
namespace AndroidX.AppCompat.View.Menu
{
    using ICharSequence = global::Java.Lang.ICharSequence;
    using IMenuItem = global::Android.Views.IMenuItem;

    /// <summary>A menu: its items, and what runs when one is performed (tapped).</summary>
    public class MenuBuilder : global::Java.Lang.Object, global::Android.Views.IMenu
    {
        readonly List<MenuItemImpl> items = new();
        public MenuBuilder(Func<IMenuItem, bool> callback) { Callback = callback; }
        public Func<IMenuItem, bool> Callback { get; set; }
        public int Size() => items.Count;
        public IMenuItem GetItem(int index) => items[index];
        public IMenuItem FindItem(int id) => items.FirstOrDefault(i => i.ItemId == id);
        /// <summary>
        /// The groupId and order arguments are ignored, so items stay in the order they were added.
        /// AndroidX MenuBuilder instead sorts items by their order value and tracks groups.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title) { var item = new MenuItemImpl(itemId, title); items.Add(item); return item; }
        public void Clear() => items.Clear();
        /// <summary>Taps the item: false when it is missing, hidden or disabled.</summary>
        public bool PerformIdentifierAction(int id, int flags) => FindItem(id) is MenuItemImpl i && i.IsVisible && i.IsEnabled && (Callback?.Invoke(i) ?? false);
    }
    public class MenuItemImpl : global::Java.Lang.Object, IMenuItem
    {
        public MenuItemImpl(int itemId, string title) { ItemId = itemId; TitleFormatted = title; }
        public int ItemId { get; }
        public string TitleFormatted { get; private set; }
        public bool IsEnabled { get; private set; } = true;
        public bool IsVisible { get; private set; } = true;
        public int IconId { get; private set; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetTitle(ICharSequence title) { TitleFormatted = title?.ToString(); return this; }
        public IMenuItem SetIcon(int iconRes) { IconId = iconRes; return this; }
    }
}
namespace AndroidX.AppCompat.Content.Res
{
    public class AppCompatResources : global::Java.Lang.Object
    {
        public static global::Android.Graphics.Drawables.Drawable GetDrawable(global::Android.Content.Context context, int resId) => context.Resources.GetDrawable(resId, context.Theme);
    }
}
namespace AndroidX.AppCompat.Widget
{
    using Context = global::Android.Content.Context;
    using IAttributeSet = global::Android.Util.IAttributeSet;
    using IMenu = global::Android.Views.IMenu;
    using IMenuItem = global::Android.Views.IMenuItem;
    using MenuBuilder = global::AndroidX.AppCompat.View.Menu.MenuBuilder;
    using MenuInflater = global::Android.Views.MenuInflater;
    using View = global::Android.Views.View;

    /// <summary>Title, menu and navigation button; a tapped item or the navigation button goes to the
    /// MenuItemClick / NavigationClick handlers, else (as support action bar) to the activity.</summary>
    public class Toolbar : global::Android.Views.ViewGroup
    {
        MenuBuilder menu;
        global::Android.Widget.ImageButton navigation;
        internal Func<IMenuItem, bool> ActionBarItemSelected;
        internal Action NavigationFallback;
        /// <summary>A listener set later replaces the NavigationClick handlers, as setNavigationOnClickListener does.</summary>
        internal void SetNavigationOnClick(Action listener) { NavigationClick = null; NavigationFallback = listener; }
        public Toolbar(Context context) : base(context) { }
        /// <summary>
        /// The attribute set and style are dropped here and in every two-argument constructor
        /// below. Layout XML attributes such as a title or an image source are therefore never
        /// applied, unlike the AndroidX views, which read them.
        /// </summary>
        public Toolbar(Context context, IAttributeSet attrs) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        /// <summary>
        /// Title and Subtitle only store the text in this stub; no title view is created or drawn,
        /// unlike AndroidX Toolbar.
        /// </summary>
        public virtual string Title { get; set; }
        public virtual string Subtitle { get; set; }
        public virtual IMenu Menu => menu ??= new MenuBuilder(OnItem);
        internal void Adopt(MenuBuilder builder) { builder.Callback = OnItem; menu = builder; }
        bool OnItem(IMenuItem item)
        {
            if (MenuItemClick == null) return ActionBarItemSelected?.Invoke(item) ?? false;
            var args = new MenuItemClickEventArgs(true, item);
            MenuItemClick(this, args);
            return args.Handled;
        }
        public virtual void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);
        /// <summary>The navigation button is a child ImageButton with the id android:id/home.</summary>
        public virtual void SetNavigationIcon(int resId) => ShowNavigation(true);
        /// <summary>
        /// SetNavigationIcon also comes here, and its resId is ignored, so no icon drawable is set
        /// on the button, unlike AndroidX, which displays the given icon.
        /// </summary>
        internal void ShowNavigation(bool show)
        {
            if (navigation == null && show)
            {
                navigation = new global::Android.Widget.ImageButton(Context) { Id = global::Android.Resource.Id.Home, ContentDescription = "Navigate up" };
                navigation.Click += (s, e) => { if (NavigationClick != null) NavigationClick(this, new NavigationClickEventArgs(this)); else NavigationFallback?.Invoke(); };
                AddView(navigation, 0);
            }
            if (navigation != null) navigation.Visibility = show ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone;
        }
        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
        public class NavigationClickEventArgs : EventArgs
        {
            public NavigationClickEventArgs(View v) { View = v; }
            public View View { get; }
        }
    }
    public class PopupMenu : global::Java.Lang.Object
    {
        readonly Context context;
        public PopupMenu(Context context, View anchor) : this(context, anchor, 0, 0, 0) { }
        /// <summary>
        /// The gravity and both style arguments are ignored here, while AndroidX uses them to place
        /// and style the popup.
        /// </summary>
        public PopupMenu(Context context, View anchor, int gravity, int popupStyleAttr, int popupStyleRes) { this.context = context; Menu = new MenuBuilder(OnItem); }
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;
        public virtual IMenu Menu { get; }
        public virtual MenuInflater MenuInflater => new(context);
        public virtual bool IsShowing { get; private set; }
        public virtual void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, Menu);
        /// <summary>
        /// Show only marks the menu as showing; no popup window is displayed at the anchor, unlike
        /// AndroidX PopupMenu.
        /// </summary>
        public virtual void Show() => IsShowing = true;
        public virtual void Dismiss() { if (!IsShowing) return; IsShowing = false; DismissEvent?.Invoke(this, new DismissEventArgs(this)); }
        bool OnItem(IMenuItem item)
        {
            var args = new MenuItemClickEventArgs(true, item);
            MenuItemClick?.Invoke(this, args);
            Dismiss();
            return args.Handled;
        }
        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu) { Menu = menu; }
            public PopupMenu Menu { get; }
        }
    }
    public class LinearLayoutCompat : global::Android.Widget.LinearLayout
    {
        public LinearLayoutCompat(Context context) : base(context) { }
        public LinearLayoutCompat(Context context, IAttributeSet attrs) : base(context) { }
    }
    /// <summary>A query field: SetQuery raises QueryTextChange, and QueryTextSubmit when submitted.</summary>
    public class SearchView : LinearLayoutCompat
    {
        public SearchView(Context context) : base(context) { }
        public SearchView(Context context, IAttributeSet attrs) : base(context) { }
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
        public virtual string QueryHint { get; set; }
        public virtual string Query { get; private set; } = "";
        public virtual void SetQuery(string query, bool submit)
        {
            Query = query ?? "";
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, Query));
            if (submit) QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(true, Query));
        }
        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
            public bool Handled { get; set; }
            public string NewText { get; }
        }
        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query) { Handled = handled; Query = query; }
            public bool Handled { get; set; }
            public string Query { get; }
        }
    }
    public class AppCompatImageView : global::Android.Widget.ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context) { }
    }
    public class AppCompatButton : global::Android.Widget.Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context) { }
    }
    public class AppCompatEditText : global::Android.Widget.EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context) { }
    }
    public class AppCompatCheckBox : global::Android.Widget.CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context) { }
    }
    public class AppCompatAutoCompleteTextView : global::Android.Widget.AutoCompleteTextView
    {
        public AppCompatAutoCompleteTextView(Context context) : base(context) { }
        public AppCompatAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context) { }
    }
    public class SwitchCompat : global::Android.Widget.CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context) { }
    }
}
namespace AndroidX.AppCompat.App
{
    using Activity = global::Android.App.Activity;
    using AlertController = global::Android.App.AlertController;
    using Button = global::Android.Widget.Button;
    using Bundle = global::Android.OS.Bundle;
    using Configuration = global::Android.Content.Res.Configuration;
    using Context = global::Android.Content.Context;
    using DialogClickEventArgs = global::Android.Content.DialogClickEventArgs;
    using DrawerLayout = global::AndroidX.DrawerLayout.Widget.DrawerLayout;
    using ICharSequence = global::Java.Lang.ICharSequence;
    using IMenuItem = global::Android.Views.IMenuItem;
    using MenuBuilder = global::AndroidX.AppCompat.View.Menu.MenuBuilder;
    using Object = global::Java.Lang.Object;
    using Toolbar = global::AndroidX.AppCompat.Widget.Toolbar;
    using View = global::Android.Views.View;

    public class AppCompatActivity : global::AndroidX.Fragment.App.FragmentActivity
    {
        Toolbar supportToolbar;
        public virtual ActionBar SupportActionBar { get; private set; }
        /// <summary>The toolbar becomes the action bar: it shows the options menu, its items and up button go to OnOptionsItemSelected.</summary>
        public virtual void SetSupportActionBar(Toolbar toolbar)
        {
            supportToolbar = toolbar;
            SupportActionBar = toolbar == null ? null : new ToolbarActionBar(toolbar);
            if (toolbar == null) return;
            toolbar.ActionBarItemSelected = item => OnOptionsItemSelected(item) || DispatchFragmentsOptionsItemSelected(item);
            toolbar.NavigationFallback = () => toolbar.ActionBarItemSelected(new global::AndroidX.AppCompat.View.Menu.MenuItemImpl(global::Android.Resource.Id.Home, null));
            InvalidateOptionsMenu();
        }
        internal override void OptionsMenuBuilt(MenuBuilder menu) => supportToolbar?.Adopt(menu);
    }
    public abstract class ActionBar : Object
    {
        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
        public abstract void SetDisplayShowTitleEnabled(bool showTitle);
        /// <summary>
        /// SetHomeAsUpIndicator and SetHomeButtonEnabled do nothing in this stub, while AndroidX
        /// changes the up icon and enables the home button.
        /// </summary>
        public virtual void SetHomeAsUpIndicator(int resId) { }
        public virtual void SetHomeButtonEnabled(bool enabled) { }
        public abstract void Show();
        public abstract void Hide();
        public abstract string Title { get; set; }
    }
    sealed class ToolbarActionBar : ActionBar
    {
        readonly Toolbar toolbar;
        public ToolbarActionBar(Toolbar toolbar) { this.toolbar = toolbar; }
        public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => toolbar.ShowNavigation(showHomeAsUp);
        /// <summary>
        /// The title stays visible when showTitle is false, unlike AndroidX, which stops displaying
        /// it.
        /// </summary>
        public override void SetDisplayShowTitleEnabled(bool showTitle) { }
        public override void Show() => toolbar.Visibility = global::Android.Views.ViewStates.Visible;
        public override void Hide() => toolbar.Visibility = global::Android.Views.ViewStates.Gone;
        public override string Title { get => toolbar.Title; set => toolbar.Title = value; }
    }
    /// <summary>Its up button opens and closes the drawer.</summary>
    public class ActionBarDrawerToggle : Object, DrawerLayout.IDrawerListener
    {
        public virtual void OnDrawerOpened(View drawerView) { }
        public virtual void OnDrawerClosed(View drawerView) { }
        public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
        readonly DrawerLayout drawer;
        public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            drawer = drawerLayout;
            toolbar.ShowNavigation(true);
            // In this stub a navigation click always toggles the drawer, whatever
            // DrawerIndicatorEnabled holds. AndroidX toggles only while the indicator is enabled
            // and otherwise calls its toolbar navigation listener.
            toolbar.SetNavigationOnClick(Toggle);
        }
        public virtual bool DrawerIndicatorEnabled { get; set; } = true;
        void Toggle() { if (drawer.IsOpen) drawer.CloseDrawers(); else drawer.OpenDrawer((int)global::Android.Views.GravityFlags.Start); }
        /// <summary>
        /// SyncState and the drawer callbacks above change no icon, while AndroidX uses them to
        /// draw and animate the drawer indicator.
        /// </summary>
        public virtual void SyncState() { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != global::Android.Resource.Id.Home || !DrawerIndicatorEnabled) return false;
            Toggle();
            return true;
        }
    }
    public class AppCompatDialog : global::Android.App.Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }
    public class AppCompatDialogFragment : global::AndroidX.Fragment.App.DialogFragment
    {
        public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(RequireContext(), Theme);
    }
    public class AlertDialog : AppCompatDialog
    {
        internal AlertController Alert = new();
        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }
        protected override void OnCreate(Bundle savedInstanceState) => Alert.Install(this, Content);
        public virtual Button GetButton(int whichButton) => Alert.GetButton(whichButton);
        public virtual global::Android.Widget.ListView ListView => Alert.ListView;
        public virtual void SetMessage(string message) => Alert.Message = message;
        public override void SetTitle(string title) => Alert.Title = title;
        public virtual void SetView(View view) => Alert.View = view;
        public virtual void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => Alert.SetButton(whichButton, text, AlertController.Handler(handler));

        public class Builder : Object
        {
            readonly AlertController alert = new();
            public Builder(Context context) : this(context, 0) { }
            /// <summary>
            /// The themeResId argument is ignored and Create builds the dialog without a theme,
            /// unlike AndroidX, which applies the given theme.
            /// </summary>
            public Builder(Context context, int themeResId) { Context = context; }
            public Context Context { get; }
            public virtual Builder SetTitle(string title) { alert.Title = title; return this; }
            public virtual Builder SetTitle(int titleId) => SetTitle(Context.GetString(titleId));
            public virtual Builder SetMessage(string message) { alert.Message = message; return this; }
            public virtual Builder SetMessage(int messageId) => SetMessage(Context.GetString(messageId));
            public virtual Builder SetIcon(int iconId) { alert.IconId = iconId; return this; }
            public virtual Builder SetView(View view) { alert.View = view; return this; }
            public virtual Builder SetView(int layoutResId) => SetView(global::Android.Views.LayoutInflater.From(Context).Inflate(layoutResId, null));
            public virtual Builder SetCancelable(bool cancelable) { alert.Cancelable = cancelable; return this; }
            Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler) { alert.SetButton(which, text, AlertController.Handler(handler)); return this; }
            public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-1, text, handler);
            public virtual Builder SetPositiveButton(ICharSequence text, EventHandler<DialogClickEventArgs> handler) => Button(-1, text?.ToString(), handler);
            public virtual Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-1, Context.GetString(textId), handler);
            public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-2, text, handler);
            public virtual Builder SetNegativeButton(ICharSequence text, EventHandler<DialogClickEventArgs> handler) => Button(-2, text?.ToString(), handler);
            public virtual Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-2, Context.GetString(textId), handler);
            public virtual Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-3, text, handler);
            public virtual Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { alert.Items = items; alert.ItemsHandler = AlertController.Handler(handler); return this; }
            /// <summary>A tap on an item checks it and reports it; the dialog stays open.</summary>
            public virtual Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { SetItems(items, handler); alert.CheckedItem = checkedItem; return this; }
            public virtual AlertDialog Create() => new AlertDialog(Context) { Alert = alert };
            public virtual AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }
}
