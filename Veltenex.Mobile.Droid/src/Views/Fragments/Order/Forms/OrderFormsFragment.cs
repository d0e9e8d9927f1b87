/*
 * Shows an order's forms as a list with a floating button for adding a form, and wires both to
 * OrderFormsViewModel. InitView finds the views and builds the adapter from the view model's item
 * collection, so ViewModel must already be set at that point. DoBind then binds the adapter and
 * button fields, which are assigned only in InitView, to the view model's items, commands and
 * read-only flag. Navigation requests from the view model arrive in OnNavigateRequested, which
 * opens a note child fragment or hands the order id to FormUtil to open templates or a single
 * form.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.FloatingActionButton;
using Mobile.Core.Common.Droid;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Forms;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Notes;
using Mobile.Core.Mvvm.Common.Commands;
using static Mobile.Core.Mvvm.Droid.Bindings.Extensions.TargetBindingExtensions;
using Mobile.Core.Mvvm.Common.Collections;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using System.Linq;
using Android.Runtime;
using CommunityToolkit.Mvvm.Input;
using Veltenex.Mobile.Droid.Utilities.Form;
using Veltenex.Mobile.Core.ViewModels.Order;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Forms;

public class OrderFormsFragment : SMBaseChildFragment<OrderFormsViewModel>
{
    protected override int ResourceLayoutId => Resource.Layout.fragment_order_forms;

    private RecyclerView formsRecyclerView;
    private OrderFormsItemsAdapter adapter;
    private FloatingActionButton addFormFabButton;

    /// <summary>
    /// After the base handling, a route that is already handled stops here; otherwise each form
    /// case acts only when the parameter has the expected type, and does nothing on a mismatch or
    /// null.
    /// </summary>
    protected override async void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);

        if (IsNavigationRouteAlreadyHandled(navigationRoute))
            return;

        switch (navigationRoute)
        {
            case NavigationRoutes.CreateNote:
                var editOrderNote = new CreateOrEditOrderNoteFragment();
                // The note fragment goes into the create-note container through the activity's
                // fragment manager, not this fragment's child manager; when Activity is null, null
                // is passed on.
                NavigateToFragment(Resource.Id.fragment_order_create_note_container, editOrderNote, navigationParam, Activity?.SupportFragmentManager);
                break;

            case NavigationRoutes.OpenFormTemplates:
                if (navigationParam is OrderFormsOpenTemplatesNavigationParameter param)
                {
                    // A new FormUtil is made for each request, bound to the current activity and
                    // the order id from the parameter; the `as` cast gives null if the activity is
                    // not a BaseCoreCompatActivity.
                    var formTempltesUtil = new FormUtil(Activity as BaseCoreCompatActivity, param.OrderId);
                    await formTempltesUtil.StartActivityFormTemplates(param.ClientId);
                }
                break;

            case NavigationRoutes.OpenForm:
                if (navigationParam is OrderOpenFormNavigationParameter paramForm)
                {
                    var formUtil = new FormUtil(Activity as BaseCoreCompatActivity, paramForm.OrderId);
                    await formUtil.GetAndOpenForm(paramForm.Form);
                }
                break;
        }
    }

    protected override void ViewModelCreated()
    {
        base.ViewModelCreated();
        // Marks the create-form action as current; for an actions list [A, CreateForm, B] the
        // index is 1.
        CurrentActionIndex = ViewModel
            .ActionsCollection
            .IndexOf(ViewModel
            .ActionsCollection
            .FirstOrDefault(action => action.OrderActionType == OrderActionType.CreateForm));
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderFormsViewModel>, OrderFormsViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        // One-way, so changes to the view model's collection reach the adapter but nothing flows
        // back.
        bindingSet
            .Bind(adapter)
            .For(v => v.Items)
            .To(vm => vm.ItemsCollection)
            .OneWay();

        bindingSet
            .Bind(adapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.ItemSelectedCommand);

        bindingSet
            .Bind(adapter)
            .For(v => v.LongClickCommand)
            .To(vm => vm.LongPressCommand);

        bindingSet
            .Bind(addFormFabButton)
            .For(v => v.BindClick())
            .To(vm => vm.CreateNewFormCommand);

        // The add button is hidden while the view model is in read-only access mode, so no new
        // form can be started then.
        bindingSet
            .Bind(addFormFabButton)
            .For(v => v.BindHidden())
            .To(vm => vm.IsReadOnlyAccessMode);
    }

    protected override void InitView()
    {
        base.InitView();
        InitFormsRecyclerView();
        InitActionFabButton();
    }

    private void InitActionFabButton()
    {
        addFormFabButton = View.FindViewById<FloatingActionButton>(Resource.Id.fragment_order_create_form_action_fab);
    }

    private void InitFormsRecyclerView()
    {
        formsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.fragment_order_forms_recyclerview);
        // A LinearLayoutManager with default settings lays the forms out as a vertical list.
        formsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
        // The adapter starts from the view model's live collection, so items show before the Items
        // binding in DoBind is applied.
        adapter = new OrderFormsItemsAdapter(ViewModel.ItemsCollection);
        formsRecyclerView.SetAdapter(adapter);
    }
}
