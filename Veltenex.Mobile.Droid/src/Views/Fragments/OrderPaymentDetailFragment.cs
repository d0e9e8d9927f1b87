/*
 * Shows an order's payment breakdown and its recent transactions, and opens the new-payment screen
 * on request. InitView looks up each view and builds the transactions adapter over the view
 * model's ItemsCollection. DoBind then ties those views to view-model properties and commands, so
 * the fields must already be filled when binding runs. ViewModelCreated points the error banner at
 * this layout's container and marks the Payment entry as the current order action. A
 * CreateNewPayment request places an OrderNewPaymentFragment inside this fragment's own container
 * through the parent fragment manager.
 */
using System;
using Android.Views;
using AndroidX.Fragment.App;
using Android.OS;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Core.ViewModels;
using Microsoft.Extensions.Configuration;
using Android.Widget;
using System.Runtime.Versioning;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Core.ViewModels.Order.Payment;
using Veltenex.Mobile.Core.ViewModels.Order;
using Google.Android.Material.TextField;
using System.Linq;
using Android.Content;
using AndroidX.CardView.Widget;
using Veltenex.Mobile.Core.ViewModels.Navigation;

namespace Veltenex.Mobile.Droid.Views.Fragments
{
    [FragmentView]
    [SupportedOSPlatform("android31.0")]
    public class OrderPaymentDetailFragment : SMBaseChildFragment<OrderPaymentDetailViewModel>
    {
        /// <summary>
        /// Label views, paired one-to-one with the value views below; each is bound to the matching
        /// Title property in DoBind.
        /// </summary>
        private TextView serviceSubTotalTitleTextView;
        private TextView taxTitleTextView;
        private TextView totalAmountTitleTextView;
        private TextView paidToDateTitleTextView;

        /// <summary>
        /// Value views, bound as text to ServiceSubTotal, Tax, TotalAmount and PaidToDate.
        /// </summary>
        private TextView serviceSubTotalTextView;
        private TextView taxTextView;
        private TextView totalAmountTextView;
        private TextView paidToDateTextView;

        private TextView balanceDueTitleTextView;
        private TextView balanceDueTextView;
        private Button payButton;

        private RecyclerView transactionsRecyclerView;
        /// <summary>
        /// Created over ViewModel.ItemsCollection in InitRecyclerView and afterwards kept in step
        /// by the one-way Items binding in DoBind.
        /// </summary>
        private OrderTransactionItemsAdapter adapter;

        private TextView recentTransactionsTitleTextView;
        private CardView transactionsCardView;

        protected override int ResourceLayoutId => Resource.Layout.orders_payment_detail_fragment;

        protected override void ViewModelCreated()
        {
            base.ViewModelCreated();

            // Tells the view model which container in this layout hosts its error banner, so
            // errors appear within the payment screen.
            ViewModel.ErrorBannerContainerIdentifier = Resource.Id.orders_payment_detail_error_banner_container;

            // The current action is the index of the first action whose OrderActionType is
            // Payment; for example, it is 2 when Payment is the third entry in ActionsCollection.
            CurrentActionIndex = ViewModel.ActionsCollection.IndexOf(
                ViewModel.ActionsCollection.FirstOrDefault(action =>
                    action.OrderActionType == OrderActionType.Payment));
        }

        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            base.OnNavigateRequested(navigationRoute, navigationParam);

            // Returns early for a route reported as already handled, so this fragment does not
            // navigate a second time for it.
            if (IsNavigationRouteAlreadyHandled(navigationRoute))
                return;

            if (navigationRoute == NavigationRoutes.CreateNewPayment)
            {
                var fragment = new OrderNewPaymentFragment();
                // The new fragment goes into the payment-detail container through
                // ParentFragmentManager, and navigationParam is handed on with it.
                NavigateToFragment(Resource.Id.orders_payment_detail_container, fragment, navigationParam, ParentFragmentManager);
            }
        }
        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderPaymentDetailViewModel>, OrderPaymentDetailViewModel> bindingSet)
        {
            // Base bindings are set up first, then this screen's own bindings are added.
            base.DoBind(bindingSet);

            bindingSet.Bind(serviceSubTotalTitleTextView).For(v => v.Text).To(vm => vm.ServiceSubTotalTitle);
            bindingSet.Bind(taxTitleTextView).For(v => v.Text).To(vm => vm.TaxTitle);
            bindingSet.Bind(totalAmountTitleTextView).For(v => v.Text).To(vm => vm.TotalAmountTitle);
            bindingSet.Bind(paidToDateTitleTextView).For(v => v.Text).To(vm => vm.PaidToDateTitle);

            bindingSet.Bind(serviceSubTotalTextView).For(v => v.Text).To(vm => vm.ServiceSubTotal);
            bindingSet.Bind(taxTextView).For(v => v.Text).To(vm => vm.Tax);
            bindingSet.Bind(totalAmountTextView).For(v => v.Text).To(vm => vm.TotalAmount);
            bindingSet.Bind(paidToDateTextView).For(v => v.Text).To(vm => vm.PaidToDate);

            bindingSet.Bind(balanceDueTitleTextView).For(v => v.Text).To(vm => vm.BalanceDueTitle);
            bindingSet.Bind(balanceDueTextView).For(v => v.Text).To(vm => vm.BalanceDue);

            bindingSet.Bind(payButton).For(v => v.Text).To(vm => vm.ButtonTitle);
            // The button's text and its click both come from the view model, and a tap runs
            // PayCommand.
            bindingSet.Bind(payButton).For(v => v.BindClick()).To(vm => vm.PayCommand);

            bindingSet.Bind(recentTransactionsTitleTextView).For(v => v.Text).To(vm => vm.RecentTransactionsTitle);
            // IsEmpty hides both this heading and the card below it, so an order with no
            // transactions shows neither a title nor an empty list.
            bindingSet.Bind(recentTransactionsTitleTextView).For(v => v.BindHidden()).To(vm => vm.IsEmpty);

            bindingSet.Bind(transactionsCardView).For(v => v.BindHidden()).To(vm => vm.IsEmpty);

            // OneWay means changes to ItemsCollection flow into the adapter and never back into
            // the view model.
            bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
            bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);
            // A long press on a transaction runs RemoveTransactionCommand, while a plain selection
            // runs ItemSelectedCommand.
            bindingSet.Bind(adapter).For(v => v.LongClickCommand).To(vm => vm.RemoveTransactionCommand);

        }

        protected override void InitView()
        {
            base.InitView();
            // Text views are found before the recycler view is built, and both steps must finish
            // before DoBind reads the fields.
            InitTextViews();
            InitRecyclerView();
        }

        private void InitTextViews()
        {
            serviceSubTotalTitleTextView = View.FindViewById<TextView>(Resource.Id.order_payment__service_sub_total_title_textview);
            taxTitleTextView = View.FindViewById<TextView>(Resource.Id.order_payment__tax_title_textview);
            totalAmountTitleTextView = View.FindViewById<TextView>(Resource.Id.order_payment__total_amount_title_textview);            
            paidToDateTitleTextView = View.FindViewById<TextView>(Resource.Id.order_payment__paid_to_date_title_textview);
            serviceSubTotalTextView = View.FindViewById<TextView>(Resource.Id.order_payment__service_sub_total_textview);
            taxTextView = View.FindViewById<TextView>(Resource.Id.order_payment__tax_textview);
            totalAmountTextView = View.FindViewById<TextView>(Resource.Id.order_payment__total_amount_textview);
            paidToDateTextView = View.FindViewById<TextView>(Resource.Id.order_payment__paid_to_date_textview);
            balanceDueTitleTextView = View.FindViewById<TextView>(Resource.Id.order_payment__balance_due_title_textview);
            balanceDueTextView = View.FindViewById<TextView>(Resource.Id.order_payment__balance_due_textview);
            payButton = View.FindViewById<Button>(Resource.Id.order_payment__pay_button);
            recentTransactionsTitleTextView = View.FindViewById<TextView>(Resource.Id.order_recent_trasactions_title_textview);
            transactionsCardView = View.FindViewById<CardView>(Resource.Id.order_payment__transactions_cardview);
        }

        private void InitRecyclerView()
        {
            transactionsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.order_payment__transactions_list);
            // Vertical linear list that uses the hosting activity as its context; RequireActivity
            // throws if the fragment is not attached.
            transactionsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));

            // Reads ViewModel.ItemsCollection, so the view model must exist by the time InitView
            // runs.
            adapter = new OrderTransactionItemsAdapter(ViewModel.ItemsCollection);
            transactionsRecyclerView.SetAdapter(adapter);
        }
    }
}
