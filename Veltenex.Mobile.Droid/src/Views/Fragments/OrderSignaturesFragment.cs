/*
 * Lists an order's signatures and lets the user start a new one unless the order is in read-only
 * access mode. InitView finds the list and the add button and builds the adapter over the view
 * model's ItemsCollection. DoBind then binds these to the view model, so it needs the fields to be
 * set already. A CreateNewSignature request opens a CreateSignatureFragment on top of the
 * signatures container.
 */
using System;
using Android.Views;
using AndroidX.Fragment.App;
using Android.OS;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Core.ViewModels;
using Veltenex.Mobile.Core.ViewModels.Order.Signatures;
using Microsoft.Extensions.Configuration;
using Android.Widget;
using System.Runtime.Versioning;
using Google.Android.Material.FloatingActionButton;
using Google.Android.Material.Button;
using System.Linq;
using Veltenex.Mobile.Droid.Adapters;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Droid.Extensions;

namespace Veltenex.Mobile.Droid.Views.Fragments
{
    [FragmentView]
    [SupportedOSPlatform("android31.0")]
    public class OrderSignaturesFragment : SMBaseChildFragment<OrderSignaturesViewModel>
    {
        private MaterialButton createNewNoteButton;
        private RecyclerView signaturesRecyclerView;
        /// <summary>
        /// Starts with the current ItemsCollection and is then kept updated by the one-way Items
        /// binding.
        /// </summary>
        private OrderSignaturesItemsAdapter adapter;
        private FloatingActionButton addSignatureFabButton;

        protected override int ResourceLayoutId => Resource.Layout.orders_signatures_fragment;

        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            base.OnNavigateRequested(navigationRoute, navigationParam);

            if (IsNavigationRouteAlreadyHandled(navigationRoute))
                return;

            if (navigationRoute == NavigationRoutes.CreateNewSignature)
            {
                var fragment = new CreateSignatureFragment();
                // The navigation parameter is attached to the new fragment before the transaction
                // is committed.
                fragment.AddNavigationParam(navigationParam);

                // Add, rather than replace, keeps the current screen underneath. The back-stack
                // entry, named after the fragment class, lets Back remove the signature screen.
                // This uses the activity's SupportFragmentManager, not this fragment's parent
                // manager.
                Activity.SupportFragmentManager
                    .BeginTransaction()
                    .Add(Resource.Id.signatures_fragment_container, fragment)
                    .AddToBackStack(nameof(CreateSignatureFragment))
                    .Commit();                
            }
        }

        protected override void ViewModelCreated()
        {
            base.ViewModelCreated();

            // Marks as current the index of the first action whose OrderActionType is Signatures.
            CurrentActionIndex = ViewModel.ActionsCollection.IndexOf(
                ViewModel.ActionsCollection.FirstOrDefault(action =>
                    action.OrderActionType == OrderActionType.Signatures));
        }

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderSignaturesViewModel>, OrderSignaturesViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
            bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);

            bindingSet.Bind(addSignatureFabButton).For(v => v.BindClick()).To(vm => vm.CreateNewSignatureCommand);
            // In read-only access mode the add button is hidden, so no new signature can be
            // started from this screen.
            bindingSet.Bind(addSignatureFabButton).For(v => v.BindHidden()).To(vm => vm.IsReadOnlyAccessMode);
        }

        protected override void InitView()
        {
            base.InitView();
            // The list and the button are both looked up here, before DoBind binds them.
            InitSignaturesRecyclerView();
            InitActionFabButton();
        }

        private void InitActionFabButton()
        {
            addSignatureFabButton = View.FindViewById<FloatingActionButton>(Resource.Id.fileName_add_button);
        }

        private void InitSignaturesRecyclerView()
        {
            signaturesRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.signatures_rv);
            // Vertical linear list that uses the hosting activity as its context; RequireActivity
            // throws if the fragment is not attached.
            signaturesRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));

            adapter = new OrderSignaturesItemsAdapter(ViewModel.ItemsCollection);
            signaturesRecyclerView.SetAdapter(adapter);
        }
    }
}
