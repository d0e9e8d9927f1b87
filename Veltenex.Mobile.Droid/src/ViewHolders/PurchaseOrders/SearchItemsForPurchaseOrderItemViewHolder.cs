/*
 * Shows one search result that can be added to a purchase order: a title, a description truncated
 * with a link labelled AppStrings.More, and an add button that is replaced by an added button once
 * the item is on the order. The constructor finds the views, and DoBind ties them to the view
 * model. The add button's click handler is attached in SubscribeForLayoutEvents and removed in
 * UnsubscribeForLayoutEvents, and it forwards to AddCommand.
 */
using System;
using Android.Content.Res;
using Android.Text;
using Android.Text.Method;
using Android.Widget;
using Google.Android.Material.Button;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.Extensions;

namespace Veltenex.Mobile.Droid.ViewHolders.PurchaseOrders
{
    public class SearchItemsForPurchaseOrderItemViewHolder : global::Mobile.Core.Mvvm.Droid.Collections.BaseItemViewHolder<SearchItemsForPurchaseOrderItemViewModel>
    {
        /// <summary>
        /// Colour used for the "more" link in the truncated description.
        /// </summary>
        private readonly Android.Graphics.Color linkColor = ResourceExtensions.GetColor(Resource.Color.colorPrimary_30);
        private TextView orderDetailsSearchTitle;
        private TextView orderDetailsSearchText;
        private MaterialButton orderDetailsSearchAddButton;
        private MaterialButton addedButton;
        private Android.Views.View orderDetailsSearchSeparator;


        /// <summary>
        /// Bound to the view model's Description. The getter returns the text currently displayed,
        /// which may differ from the bound value once the text has been truncated.
        /// </summary>
        public string DescriptionValue
        {
            get => orderDetailsSearchText.Text;
            set
            {
                // Skips rebuilding the linked text when the shown text already matches the new
                // value, ignoring case.
                if (orderDetailsSearchText.Text.Equals(
                        value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                // The extension lays the text out within the view model's DescriptionMaxLines and
                // adds a link that runs ShowMoreCommand when tapped.
                orderDetailsSearchText.AddViewholderEllipsizableLinkedText(
                    value, AppStrings.More, ViewModel.DescriptionMaxLines,
                    () => ViewModel.ShowMoreCommand.Execute(null), linkColor);
            }
        }

        public SearchItemsForPurchaseOrderItemViewHolder(Android.Views.View itemView) 
            : base(itemView)
        {
            orderDetailsSearchTitle = itemView.FindViewById<TextView>(Resource.Id.orderDetailsSearchTitle);
            orderDetailsSearchText = itemView.FindViewById<TextView>(Resource.Id.orderDetailsSearchText);

            orderDetailsSearchAddButton = itemView.FindViewById<MaterialButton>(Resource.Id.orderDetailsSearchAddButton);
            addedButton = itemView.FindViewById<MaterialButton>(Resource.Id.addedButton);
            orderDetailsSearchSeparator = itemView.FindViewById<Android.Views.View>(Resource.Id.orderDetailsSearchSeparator);
        }

        public override void SubscribeForLayoutEvents()
        {
            base.SubscribeForLayoutEvents();
            orderDetailsSearchAddButton.Click += AddButtonClicked;
        }
        
        public override void UnsubscribeForLayoutEvents()
        {
            base.UnsubscribeForLayoutEvents();
            orderDetailsSearchAddButton.Click -= AddButtonClicked;
        }

        protected override void DoBind(BindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Collections.BaseItemViewHolder<SearchItemsForPurchaseOrderItemViewModel>, SearchItemsForPurchaseOrderItemViewModel> bindingSet)
        {
            bindingSet.Bind(orderDetailsSearchTitle).For(v => v.Text).To(vm => vm.Title);
            bindingSet.Bind(this).For(t => t.DescriptionValue).To(vm => vm.Description);
            bindingSet.Bind(orderDetailsSearchAddButton).For(v => v.Text).To(vm => vm.ButtonTitle);
            // The add button is hidden and the added button shown when IsAddedToPo is true, and
            // the reverse when it is false, so only one of the two is visible.
            bindingSet.Bind(orderDetailsSearchAddButton).For(v => v.BindHidden()).To(vm => vm.IsAddedToPo);
            bindingSet.Bind(addedButton).For(v => v.Text).To(vm => vm.AddedTitle);
            bindingSet.Bind(addedButton).For(v => v.BindVisible()).To(vm => vm.IsAddedToPo);
            // Hides the separator below the last item in the list.
            bindingSet.Bind(orderDetailsSearchSeparator).For(v => v.BindHidden()).To(vm => vm.IsLast);
        }

        private void AddButtonClicked(object sender, EventArgs e)
        {
            // Runs the view model's add command without a parameter, whichever button raised the
            // event.
            ViewModel.AddCommand.Execute(null);
        }
    }
}
