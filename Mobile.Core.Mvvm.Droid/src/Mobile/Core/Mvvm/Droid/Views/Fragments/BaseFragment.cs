/*
 * Fragment base that ties a page view model to an inflated layout and a binding set, setting its
 * binding context through ResolveAndSetBindingContext after TinyIoC build-up. In the lifecycle,
 * OnCreate sets the context, OnCreateView starts initialisation and inflates the layout, and
 * OnViewCreated sets up the toolbar and binds, unless an options menu defers binding to
 * OnPrepareOptionsMenu. OnStart and OnStop toggle IsActive around the layout-event hooks,
 * OnDestroyView releases the bindings and OnDestroy disposes the view model.
 */
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.AppBar;
using GalaSoft.MvvmLight.Helpers;
using Mobile.Core.Mvvm.Common.BindingContext;
using Mobile.Core.Mvvm.Common.BindingContext.Extensions;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.ViewModels;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Extensions;
using TinyIoC;

namespace Mobile.Core.Mvvm.Droid.Views.Fragments
{
    public abstract class BaseFragment : Fragment
    {
    }

    public abstract class BaseFragment<TViewModel> : BaseFragment, IBindingContextOwner<TViewModel>
        where TViewModel : class, IBasePageViewModel
    {
        /// <summary>
        /// Sentinel used both for "no toolbar" and, as the back-icon default, for "no custom icon".
        /// </summary>
        private const int DefaultToolbarId = int.MinValue;

        private BindingDescriptionSet<BaseFragment<TViewModel>, TViewModel> bindingDescriptionSet;

        protected abstract int ResourceLayoutId { get; }

        public IBindingContext BindingContext { get; set; }

        public TViewModel ViewModel
        {
            // The cast relies on BindingContext holding a TViewModel; a null context gives a null
            // ViewModel.
            get => (TViewModel) BindingContext;
            set => BindingContext = value;
        }

        protected virtual bool HasOptionsMenu => false;

        protected virtual int ToolbarId => DefaultToolbarId;

        /// <summary>
        /// Because SetToolbar only applies an icon id above -1, this default leaves the platform
        /// back arrow in place.
        /// </summary>
        protected virtual int ToolbarBackButtonResId => DefaultToolbarId;

        protected virtual bool ShowBackButtonOnToolbar => true;
        protected virtual bool ShowTitleOnToolbar => true;

        protected MaterialToolbar Toolbar { get; private set; }

        public void BindingContextChanged()
        {
            ViewModelCreated();
        }

        /// <summary>
        /// Hides the soft keyboard attached to the window that the given view belongs to.
        /// </summary>
        public void HiddenKeyboard(View v)
        {
            ((InputMethodManager) Activity.GetSystemService(Android.Content.Context.InputMethodService))
                .HideSoftInputFromWindow(v.WindowToken, 0);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            TinyIoCContainer.Current.BuildUp(this);
            this.ResolveAndSetBindingContext();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Initialisation starts unawaited, before the layout is inflated.
            ViewModel.InitializeAsync().ContinueWith(FaultCallBack, TaskContinuationOptions.OnlyOnFaulted);
            base.HasOptionsMenu = HasOptionsMenu;
            return inflater.Inflate(ResourceLayoutId, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            InitView();

            // Binding is deferred to OnPrepareOptionsMenu when a menu is requested, so that menu
            // items configured in OnPrepareOptionsMenuInternal exist when DoBind runs.
            if (!HasOptionsMenu)
            {
                DoBindInternal();
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Unbinding goes through the UI thread, the same thread the binding set was applied
            // on.
            Activity.RunOnUiThread(UnBind);
        }

        public override void OnStart()
        {
            base.OnStart();
            ViewModel.IsActive = true;
            // Runs each time the fragment starts and is paired with UnsubscribeForLayoutEvents in
            // OnStop.
            SubscribeForLayoutEvents();
        }

        public override void OnStop()
        {
            base.OnStop();
            ViewModel.IsActive = false;
            UnsubscribeForLayoutEvents();
        }

        public sealed override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
            OnPrepareOptionsMenuInternal(menu);
            // Each menu preparation disposes and rebuilds the whole binding set.
            DoBindInternal();
        }

        protected virtual void OnPrepareOptionsMenuInternal(IMenu menu)
        {
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The model is disposed and dropped with the fragment, so later ViewModel reads return
            // null.
            ViewModel?.Dispose();
            ViewModel = null;
        }

        protected virtual void InitView()
        {
            if (ToolbarId == DefaultToolbarId)
            {
                return;
            }

            Toolbar = View.FindViewById<MaterialToolbar>(ToolbarId);
            this.SetToolbar(Toolbar, ShowBackButtonOnToolbar, ShowTitleOnToolbar, ToolbarBackButtonResId);

            Toolbar.MenuItemClick += OnToolbarMenuItemClick;
            Toolbar.NavigationClick += OnToolbarNavigationClick;
        }

        /// <summary>
        /// Override this overload to register bindings; DoBindInternal passes it the newly created
        /// set.
        /// </summary>
        protected virtual void DoBind(BaseBindingDescriptionSet<BaseFragment<TViewModel>, TViewModel> bindingSet)
        {
        }

        protected virtual void DoBind(List<Binding> bindings)
        {
        }

        protected virtual void UnBind()
        {
            // Nothing is disposed if no binding ever happened, for example when HasOptionsMenu is true
            // but the menu was never prepared.
            bindingDescriptionSet?.Dispose();
            bindingDescriptionSet = null;
        }

        protected virtual void SubscribeForLayoutEvents()
        {
        }

        protected virtual void UnsubscribeForLayoutEvents()
        {
        }

        protected virtual void ViewModelCreated()
        {
        }

        protected virtual void OnToolbarNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
        }

        protected virtual void OnToolbarMenuItemClick(object sender, Toolbar.MenuItemClickEventArgs e)
        {
        }

        void DoBindInternal()
        {
            bindingDescriptionSet?.Dispose();
            bindingDescriptionSet = new BindingDescriptionSet<BaseFragment<TViewModel>, TViewModel>(this);
            DoBind(bindingDescriptionSet);
            // Apply reads the field when the posted action runs, not when it is posted.
            Activity.RunOnUiThread(() => { bindingDescriptionSet.Apply(); });
        }

        static void FaultCallBack(Task task)
        {
        }
    }
}
