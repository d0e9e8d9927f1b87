/*
 * Dialog fragment base that ties a page view model to a layout through bindings across the
 * fragment lifecycle. OnCreate injects dependencies and calls ResolveAndSetBindingContext,
 * OnCreateView starts the model's initialisation and inflates the layout, and OnViewCreated sets
 * up an optional toolbar and builds the bindings. When HasOptionsMenu is true, binding waits for
 * OnPrepareOptionsMenu instead. OnStart and OnStop toggle IsActive, and both the back button and
 * the toolbar's Home item go through CloseOrBackDialog, which dismisses the dialog by default.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Activity;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.Transitions;
using Google.Android.Material.AppBar;
using Mobile.Core.Mvvm.Common.BindingContext;
using Mobile.Core.Mvvm.Common.BindingContext.Extensions;
using Mobile.Core.Mvvm.Common.ViewModels;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Extensions;
using TinyIoC;

namespace Mobile.Core.Mvvm.Droid.Views.Fragments
{
    public abstract class BaseDialogFragment<TViewModel> : BaseDialogFragment,
        IBindingContextOwner<TViewModel>
        where TViewModel : class, IBasePageViewModel
    {
        /// <summary>
        /// Sentinel meaning no toolbar; InitView skips toolbar setup while ToolbarId keeps this
        /// value.
        /// </summary>
        private const int DefaultToolbarId = int.MinValue;

        private BindingDescriptionSet<BaseDialogFragment<TViewModel>, TViewModel> bindingDescriptionSet;

        protected abstract int ResourceLayoutId { get; }

        protected MaterialToolbar Toolbar { get; private set; }

        protected virtual bool HasOptionsMenu => false;

        protected virtual int ToolbarId => DefaultToolbarId;

        protected virtual bool ShowBackButtonOnToolbar => true;

        protected virtual bool ShowTitleOnToolbar => true;

        /// <summary>
        /// Both transition resource ids must be overridden for the slide animation to be used; -1
        /// leaves it off.
        /// </summary>
        protected virtual int SlideInTransition => -1;

        protected virtual int SlideOutTransition => -1;

        public IBindingContext BindingContext { get; set; }

        public TViewModel ViewModel
        {
            // The cast relies on BindingContext holding a TViewModel; ViewModel is null while
            // BindingContext is null.
            get => (TViewModel) BindingContext;
            set => BindingContext = value;
        }

        public void BindingContextChanged()
        {
            ViewModelCreated();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            TinyIoCContainer.Current.BuildUp(this);
            this.ResolveAndSetBindingContext();

            // add slide animation
            if (SlideInTransition != -1 && SlideOutTransition != -1)
            {
                var inflater = TransitionInflater.From(RequireContext());
                EnterTransition = inflater.InflateTransition(SlideInTransition);
                ExitTransition = inflater.InflateTransition(SlideOutTransition);
            }

            // The callback is tied to this fragment's lifecycle and, through the two-argument
            // constructor, disables itself after the first back press.
            RequireActivity().OnBackPressedDispatcher.AddCallback(this,
                new FragmentActionBackCallback(true, CloseOrBackDialog));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Copies the overridable flag into the platform property so that the menu callbacks
            // are requested.
            base.HasOptionsMenu = HasOptionsMenu;
            base.OnCreateView(inflater, container, savedInstanceState);
            // Initialisation runs unawaited, and the view is inflated and returned without waiting
            // for it.
            ViewModel.InitializeAsync().ContinueWith(FaultCallBack, TaskContinuationOptions.OnlyOnFaulted);
            return inflater.Inflate(ResourceLayoutId, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            InitView();

            // With an options menu, binding is deferred to OnPrepareOptionsMenu so that menu items
            // set up there exist when DoBind runs.
            if (!HasOptionsMenu)
            {
                DoBindInternal();
            }
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                CloseOrBackDialog();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnStart()
        {
            base.OnStart();
            ViewModel.IsActive = true;
            SubscribeForLayoutEvents();
        }

        public override void OnStop()
        {
            base.OnStop();
            ViewModel.IsActive = false;
            UnsubscribeForLayoutEvents();
        }

        protected virtual void InitView()
        {
            if (ToolbarId == DefaultToolbarId)
            {
                return;
            }

            Toolbar = View.FindViewById<MaterialToolbar>(ToolbarId);
            // SetToolbar changes nothing unless the host activity is an AppCompatActivity, and no
            // custom back icon is passed here.
            this.SetToolbar(Toolbar, ShowBackButtonOnToolbar, ShowTitleOnToolbar);

            Toolbar.MenuItemClick += OnToolbarMenuItemClick;
            Toolbar.NavigationClick += OnToolbarNavigationClick;
        }

        public sealed override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
            OnPrepareOptionsMenuInternal(menu);
            // Runs every time the menu is prepared, rebuilding the whole binding set each time.
            DoBindInternal();
        }

        protected virtual void OnPrepareOptionsMenuInternal(IMenu menu)
        {
        }

        public override void OnDestroyView()
        {
            // Bindings are released before the base tears down the view.
            bindingDescriptionSet?.Dispose();
            bindingDescriptionSet = null;
            base.OnDestroyView();
        }

        protected virtual void DoBind(BindingDescriptionSet<BaseDialogFragment<TViewModel>, TViewModel> bindingSet)
        {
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

        protected virtual void CloseOrBackDialog()
        {
            Dismiss();
        }

        protected virtual void OnToolbarNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
        }

        protected virtual void OnToolbarMenuItemClick(object sender, Toolbar.MenuItemClickEventArgs e)
        {
        }

        void FaultCallBack(Task task)
        {
        }

        void DoBindInternal()
        {
            // A new set replaces the previous one, which is disposed first.
            bindingDescriptionSet?.Dispose();
            var set = new BindingDescriptionSet<BaseDialogFragment<TViewModel>, TViewModel>(this);
            bindingDescriptionSet = set;
            DoBind(set);
            // The lambda captures the local set, so it applies the set built in this call even if
            // the field has been replaced by the time it runs.
            Activity.RunOnUiThread(() => { set.Apply(); });
        }
    }
}
