/*
 * Lists stored cards in a RecyclerView for OrderSelectCardViewModel. Tapping an item goes to
 * ItemSelectedCommand, and the add button goes to AddNewCardCommand. Back navigation takes two
 * paths. The toolbar arrow only pops the parent fragment back stack. A GoBackAction route pops it
 * and then, after hiding the keyboard, runs GoBackCommand after a short delay.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Subpages;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Payments;

public class OrderSelectCardFragment : Abstract.SMBaseBaseFragment<OrderSelectCardViewModel>
{
    private TextView? toolbarTitleTextView;

    private RecyclerView? creaditCardsRecyclerView;
    private Adapters.OrderStoredCardItemsAdapter? adapter;

    private Button? addNewCardButton;

    protected override int ResourceLayoutId => Resource.Layout.Order_SelectCard;
    protected override int ToolbarId => Resource.Id.titleBar;
    /// <summary>
    /// There is no options menu and no base-drawn title. The title comes from titleBarText, which
    /// is bound to Title in DoBind.
    /// </summary>
    protected override bool HasOptionsMenu => false;
    protected override bool ShowTitleOnToolbar => false;

    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object? navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);
        
        if (navigationRoute == NavigationRoutes.GoBackAction)
        {
            // The stack is popped only when it holds an entry. The view-model command below runs
            // either way.
            if (ParentFragmentManager.BackStackEntryCount > 0)
            {
                ParentFragmentManager.PopBackStackImmediate();
            }

            ExecuteGoBackCommand();
        }
    }

    /// <summary>
    /// Unlike the GoBackAction route, this does not run GoBackCommand. It only pops synchronously
    /// when the back stack is not empty.
    /// </summary>
    protected override void OnToolbarNavigationClick(object? sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
    {
        if (ParentFragmentManager.BackStackEntryCount > 0)
        {
            ParentFragmentManager.PopBackStackImmediate();
        }
    }

    protected override void InitView()
    {
        base.InitView();
        
        toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.titleBarText);

        addNewCardButton = View.FindViewById<Button>(Resource.Id.addNewCardButton);
        
        InitRecyclerView();
    }

    protected override void DoBind(global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<BaseFragment<OrderSelectCardViewModel>, OrderSelectCardViewModel> bindingSet)
    {
        base.DoBind(bindingSet);
        
        bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title).OneWay();
        
        bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
        bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);
        
        bindingSet.Bind(addNewCardButton).For(v => v.Text).To(vm => vm.AddNewCardTitle).OneWay();
        bindingSet.Bind(addNewCardButton).For(v => v.BindClick()).To(vm => vm.AddNewCardCommand).OneWay();
    }

    private void InitRecyclerView()
    {
        creaditCardsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.creditCardsRecyclerView);
        
        // RequireActivity throws if the fragment is not attached to an activity, so this setup
        // must run while it is attached.
        creaditCardsRecyclerView!
            .SetLayoutManager(new LinearLayoutManager(RequireActivity()!));
        
        // This tells RecyclerView that adapter changes do not change its own size, so it can skip
        // a full relayout on item updates.
        creaditCardsRecyclerView.HasFixedSize = true;
        
        // The adapter is built from ViewModel.ItemsCollection here, and the same collection is
        // bound to Items in DoBind. ViewModel must already be set when InitView runs.
        adapter = new Adapters.OrderStoredCardItemsAdapter(ViewModel.ItemsCollection);
        creaditCardsRecyclerView.SetAdapter(adapter);
    }

    private void ExecuteGoBackCommand()
    {
        // Without a view or a view model nothing happens: the keyboard is not hidden and the
        // command is not run.
        if (View is null || ViewModel is null)
            return;
        
        HiddenKeyboard(View);
        
        // TimeSpan.FromMilliseconds(100).Milliseconds is the millisecond component, which is 100
        // here. GoBackCommand is queued on the view to run 100 ms after the keyboard was hidden.
        View.PostDelayed(() => ViewModel.GoBackCommand.Execute(null), TimeSpan.FromMilliseconds(100).Milliseconds);
    }
}
