/*
 * Renders one purchase order row in a recycled list and changes its lower section to match how
 * many work orders are linked to it. The constructor looks up every child view. ViewModelCreated
 * builds the list adapter over the view model's linked orders, and DoBind ties the texts, the
 * visibilities and OrdersState to the view model. Each OrdersState change posts one of three
 * styling routines (none, one, many) to the list view's message queue. In the many case, tapping
 * the arrow shows or hides an animated expandable list whose height is set to the sum of its
 * measured rows.
 */
using System;
using Android.Animation;
using Android.Views;
using Android.Widget;
using AndroidX.Transitions;
using Google.Android.Material.Button;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Veltenex.Mobile.Core.Entities.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.Dashboard.PurchaseOrders;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.Adapters.PurchaseOrders;
using Veltenex.Mobile.Droid.Extensions;

namespace Veltenex.Mobile.Droid.ViewHolders.PurchaseOrders
{
    public class PurchaseOrderItemViewHolder : global::Mobile.Core.Mvvm.Droid.Collections.BaseItemViewHolder<PurchaseOrderItemViewModel>
    {
        /// <summary>
        /// Backing field for OrdersState; only assignments through the property trigger the
        /// restyling.
        /// </summary>
        private PurchaseOrderItemOrdersState _ordersState;
        private PoWorkOrder[] _linkedOrders;

        /// <summary>
        /// Pixel sizes read once per holder and used as the margins of the single linked order
        /// layout in StylePurchaseOrderStateOne.
        /// </summary>
        private readonly int offset16Padding = ResourceExtensions.GetIntDimen(Resource.Dimension.offset16);

        private readonly int offset8Padding = ResourceExtensions.GetIntDimen(Resource.Dimension.offset8);

        private View itemHeaderLayout;
        private TextView orderIdTextView;
        private TextView totalTextView;
        private TextView vendorTextView;
        private TextView statusTextView;
        private TextView linkedOrdersTitleTextView;
        private ImageView topLinkedImageView;
        private ImageView bottomLinkedImageView;
        private LinearLayout topLinkedContainerView;
        private LinearLayout linkedOrdersExpandableViewRoot;
        private LinearLayout linkedOrdersExpandableContentView;
        private ImageView arrowUpSideDownImageView;
        private View horizontalSeparatorView;

        /// <summary>
        /// First Po Item
        /// </summary>
        private LinearLayout singleOrderLayout;

        private TextView numberTitleTextView;
        private TextView dotSeparatorTextView;
        private TextView workTypeTextView;

        private ListView linkedOrdersListView;
        /// <summary>
        /// Created in ViewModelCreated, so it is null until a view model exists;
        /// OnCollectionChanged returns early in that case.
        /// </summary>
        private PurchaseOrdersItemsArrayAdapter linkedOrdersAdapter;

        /// <summary>
        /// The setter restyles the row twice: first by the adapter's current item count, then by
        /// the new state value.
        /// </summary>
        public PurchaseOrderItemOrdersState OrdersState {
            get => _ordersState;
            set {
                // Picks a style from the adapter's ItemCount: 0 gives none, 1 gives one, and 2 or
                // more resizes the list and gives many.
                void OnCollectionChanged()
                {
                    if (linkedOrdersAdapter == null) return;

                    switch (linkedOrdersAdapter.ItemCount)
                    {
                        case 0:
                            linkedOrdersListView.Post(StylePurchaseOrderStateNone);
                            break;
                        case 1:
                            linkedOrdersListView.Post(StylePurchaseOrderStateOne);
                            break;
                        default:
                            // The resize runs immediately rather than in the post, so the list
                            // already has its full height when the many style makes it visible.
                            SetListViewHeightBasedOnChildren(linkedOrdersListView);
                            linkedOrdersListView.Post(StylePurchaseOrderStateMany);
                            break;
                    }
                }

                _ordersState = value;
                OnCollectionChanged();
                // Posts run in order on the UI thread, so this state-based style runs after the
                // count-based one and decides the final look if the two differ; a state outside
                // these three values posts nothing here.
                switch (_ordersState)
                {
                    case PurchaseOrderItemOrdersState.None:
                        linkedOrdersListView.Post(StylePurchaseOrderStateNone);
                        break;
                    case PurchaseOrderItemOrdersState.One:
                        linkedOrdersListView.Post(StylePurchaseOrderStateOne);
                        break;
                    case PurchaseOrderItemOrdersState.Many:
                        linkedOrdersListView.Post(StylePurchaseOrderStateMany);
                        break;
                }
            }
        }

        protected override void ViewModelCreated()
        {
            base.ViewModelCreated();
            // The adapter starts with the current LinkedOrders collection; the one-way binding in
            // DoBind keeps its Items in step afterwards.
            linkedOrdersAdapter = new PurchaseOrdersItemsArrayAdapter(ItemView.Context, -1, ViewModel.LinkedOrders);
            linkedOrdersListView.Adapter = linkedOrdersAdapter;
        }

        public PurchaseOrderItemViewHolder(View itemView)
            : base(itemView)
        {
            itemHeaderLayout = itemView.FindViewById<View>(Resource.Id.itemHeaderLayout);
            // The header background is set in code rather than taken from the layout.
            itemHeaderLayout.SetBackgroundColor(ResourceExtensions.GetColor(Resource.Color.colorHeaderTable));
            orderIdTextView = itemView.FindViewById<TextView>(Resource.Id.orderIdTextView);
            totalTextView = itemView.FindViewById<TextView>(Resource.Id.totalTextView);
            vendorTextView = itemView.FindViewById<TextView>(Resource.Id.vendorTextView);
            statusTextView = itemView.FindViewById<TextView>(Resource.Id.statusTextView);
            horizontalSeparatorView = itemView.FindViewById<View>(Resource.Id.horizontalSeparatorView);
            arrowUpSideDownImageView = itemView.FindViewById<ImageView>(Resource.Id.arrowUpSideDownImageView);
            linkedOrdersTitleTextView = itemView.FindViewById<TextView>(Resource.Id.linkedOrdersTitleTextView);
            topLinkedImageView = itemView.FindViewById<ImageView>(Resource.Id.topLinkedImageView);
            bottomLinkedImageView = itemView.FindViewById<ImageView>(Resource.Id.bottomLinkedImageView);
            topLinkedContainerView = itemView.FindViewById<LinearLayout>(Resource.Id.topLinkedContainerView);
            // These helpers fill the remaining view fields, which the bindings and styling
            // routines read, so they have to run before either.
            InitExpandableViews(itemView);
            InitSingleOrderViews(itemView);
            InitManyOrdersViews(itemView);
        }

        public override void SubscribeForLayoutEvents()
        {
            base.SubscribeForLayoutEvents();
            // Paired with the removal in UnsubscribeForLayoutEvents so a recycled holder never
            // holds more than one click handler.
            arrowUpSideDownImageView.Click += LinkedOrdersExpandableViewRootOnClick;
        }

        public override void UnsubscribeForLayoutEvents()
        {
            base.UnsubscribeForLayoutEvents();
            arrowUpSideDownImageView.Click -= LinkedOrdersExpandableViewRootOnClick;
        }

        protected override void DoBind(
            global::Mobile.Core.Mvvm.Droid.Bindings.BindingDescriptionSet<
                global::Mobile.Core.Mvvm.Droid.Collections.BaseItemViewHolder<PurchaseOrderItemViewModel>,
                PurchaseOrderItemViewModel> bindingSet)
        {
            // Binding to this holder's own property makes each view model state change run the
            // setter and its styling.
            bindingSet.Bind(this).For(v => v.OrdersState).To(vm => vm.OrdersState);
            
            // Replaces the adapter's items whenever the view model's LinkedOrders changes; nothing
            // flows back to the view model.
            bindingSet.Bind(linkedOrdersAdapter).For(v => v.Items).To(vm => vm.LinkedOrders).OneWay();
            
            bindingSet.Bind(orderIdTextView).For(v => v.Text).To(vm => vm.ItemId);
            bindingSet.Bind(totalTextView).For(v => v.Text).To(vm => vm.Total);
            bindingSet.Bind(vendorTextView).For(v => v.Text).To(vm => vm.VendorName);
            bindingSet.Bind(statusTextView).For(v => v.Text).To(vm => vm.Status);
            bindingSet.Bind(linkedOrdersTitleTextView).For(v => v.Text).To(vm => vm.LinkedOrdersTitle);
            bindingSet.Bind(numberTitleTextView).For(v => v.Text).To(vm => vm.SingleOrder.NumberTitle);
            bindingSet.Bind(workTypeTextView).For(v => v.Text).To(vm => vm.SingleOrder.WorkTypeDesc);
            // The top container, the dot separator and the top icon appear only when SingleOrder
            // has data, while the bottom icon appears only when it has none.
            bindingSet.Bind(topLinkedContainerView).For(v => v.BindVisible()).To(vm => vm.SingleOrder.HasData);
            bindingSet.Bind(dotSeparatorTextView).For(v => v.BindVisible()).To(vm => vm.SingleOrder.HasData);
            bindingSet.Bind(topLinkedImageView).For(v=>v.BindVisible()).To(vm=>vm.SingleOrder.HasData);
            bindingSet.Bind(bottomLinkedImageView).For(v => v.BindHidden()).To(vm => vm.SingleOrder.HasData);
        }

        private void InitSingleOrderViews(View itemView)
        {
            singleOrderLayout = itemView.FindViewById<LinearLayout>(Resource.Id.poSingleLinkedOrderLayout);
            numberTitleTextView = itemView.FindViewById<TextView>(Resource.Id.numberTitleTextView);
            workTypeTextView = itemView.FindViewById<TextView>(Resource.Id.workTypeTextView);
            dotSeparatorTextView = itemView.FindViewById<TextView>(Resource.Id.dotSeparatorTextView);
        }

        private void InitManyOrdersViews(View itemView)
        {
            linkedOrdersListView = itemView.FindViewById<ListView>(Resource.Id.linkedOrdersListView);
        }

        private void InitExpandableViews(View itemView)
        {
            linkedOrdersExpandableContentView = itemView.FindViewById<LinearLayout>(Resource.Id.linkedOrdersExpandableContentLayout);
            linkedOrdersExpandableViewRoot = itemView.FindViewById<LinearLayout>(Resource.Id.linkedOrdersExpandableRootLayout);
            // Enables the Changing transition type so the root animates when a child's size
            // changes during expand and collapse.
            linkedOrdersExpandableViewRoot.LayoutTransition.EnableTransitionType(global::Android.Animation.LayoutTransitionType.Changing);
        }

        private void LinkedOrdersExpandableViewRootOnClick(object sender, EventArgs e)
        {
            // Only the many state can expand; in the one and none states the arrow is hidden or
            // the whole section is gone.
            if (OrdersState != PurchaseOrderItemOrdersState.Many) return;

            // The expanded flag is read before the command runs, so the arrow and the content take
            // the opposite of the current state: collapsed sets rotation 180 and Visible, expanded
            // sets rotation 0 and Gone.
            arrowUpSideDownImageView.Rotation = ViewModel.IsLinkedOrderStackExpanded ? 0 : 180;
            var visibilityValue = !ViewModel.IsLinkedOrderStackExpanded
                ? ViewStates.Visible
                : ViewStates.Gone;
            var transition = new AutoTransition();
            // Starting a delayed transition before changing visibility makes the change animate
            // instead of jumping.
            TransitionManager.BeginDelayedTransition(linkedOrdersExpandableViewRoot, transition);
            linkedOrdersExpandableContentView.Visibility = visibilityValue;

            ViewModel.ExpandCollapseLinkedOrdersCommand.Execute(null);
        }

        /// <summary>
        /// Sets the list's height to its full content height. It builds and measures every row,
        /// then adds the dividers between rows. Example: three rows of 48 px with a 2 px divider
        /// give 144 + 2 × 2 = 148.
        /// </summary>
        private void SetListViewHeightBasedOnChildren(ListView listView)
        {
            var totalHeight = 0;
            for (var i = 0; i < linkedOrdersAdapter.Count; i++)
            {
                var view = linkedOrdersAdapter.GetView(i, null, listView);
                // Measure(0, 0) passes unspecified specs for both dimensions, so each row reports
                // its natural height.
                view.Measure(0, 0);
                totalHeight += view.MeasuredHeight;
            }

            var layoutParams = listView.LayoutParameters;
            var height = totalHeight + listView.DividerHeight * (linkedOrdersAdapter.Count - 1);
            // With no items, the divider term is one divider times minus one, so the height would
            // be negative; it is clamped to 0.
            if (height < 0)
            {
                height = 0;
            }

            layoutParams.Height = height;
            listView.LayoutParameters = layoutParams;
            // The new height only takes effect after a layout pass, which is requested here.
            listView.RequestLayout();
        }

        /// <summary>
        /// Hides the separator, the single order layout and the whole expandable section, leaving
        /// only the header data.
        /// </summary>
        private void StylePurchaseOrderStateNone()
        {
            horizontalSeparatorView.Visibility = ViewStates.Gone;
            linkedOrdersExpandableViewRoot.Visibility = ViewStates.Gone;
            singleOrderLayout.Visibility = ViewStates.Gone;
            linkedOrdersExpandableContentView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Shows the single order layout inside the expandable root and hides the arrow and the
        /// expandable list content.
        /// </summary>
        private void StylePurchaseOrderStateOne()
        {
            arrowUpSideDownImageView.Visibility = ViewStates.Gone;
            singleOrderLayout.Visibility = ViewStates.Visible;
            linkedOrdersExpandableContentView.Visibility = ViewStates.Gone;
            linkedOrdersExpandableViewRoot.Visibility = ViewStates.Visible;
            var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent,
                LinearLayout.LayoutParams.WrapContent);
            // With SingleOrder data, the top margin is negative and pulls the layout upward.
            // Example: with offset16 at 16 px and offset8 at 8 px, the margins are left 16, top
            // −16, right 16, bottom 8; without data the top margin is 0.
            layoutParams.SetMargins(offset16Padding,
                ViewModel.SingleOrder.HasData ? -offset16Padding : 0,
                offset16Padding, offset8Padding);
            singleOrderLayout.LayoutParameters = layoutParams;

        }

        /// <summary>
        /// Leaves the expandable content's visibility as it is, so whether the list is open is
        /// decided by the arrow click handler rather than by this style.
        /// </summary>
        private void StylePurchaseOrderStateMany()
        {
            singleOrderLayout.Visibility = ViewStates.Gone;
            linkedOrdersExpandableViewRoot.Visibility = ViewStates.Visible;
            linkedOrdersListView.Visibility = ViewStates.Visible;
            arrowUpSideDownImageView.Visibility = ViewStates.Visible;
        }
    }
}
