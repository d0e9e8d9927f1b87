/*
 * Shows a pending dashboard item as a card. A converter picks the header background from ItemType,
 * and text views show the id, start time, company, address, status, work type and department. The
 * start time and its icon appear only while HasStartTime is true. A tap on the more button and a
 * long press on the card both reach ShowKebabMenu, which runs the view model's menu command. Those
 * handlers are attached in SubscribeForLayoutEvents and removed in UnsubscribeForLayoutEvents, so
 * the two calls must stay paired.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Veltenex.Mobile.Droid.Converters;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class PendingItemViewHolder : BaseItemViewHolder<PendingItemViewModel>
    {
        private View itemHeaderLayout;
        private TextView orderIdTextView;
        private TextView createDateTextView;
        private ImageView createDateImageView;
        private TextView companyNameTextView;
        private TextView addressTextView;
        private TextView statusTextView;
        private TextView workTypeTextView;
        private TextView departmentTextView;
        private ImageButton moreImageButton;
        private CardView layoutRootCardView;

        /// <summary>
        /// Caches every child view once so that later binds reuse them instead of searching the
        /// layout again.
        /// </summary>
        public PendingItemViewHolder(View itemView) : base(itemView)
        {
            itemHeaderLayout = itemView.FindViewById<View>(Resource.Id.itemHeaderLayout);
            orderIdTextView = itemView.FindViewById<TextView>(Resource.Id.orderIdTextView);
            createDateTextView = itemView.FindViewById<TextView>(Resource.Id.createDateTextView);
            createDateImageView = itemView.FindViewById<ImageView>(Resource.Id.createDateImageView);
            companyNameTextView = itemView.FindViewById<TextView>(Resource.Id.companyNameTextView);
            addressTextView = itemView.FindViewById<TextView>(Resource.Id.addressTextView);
            statusTextView = itemView.FindViewById<TextView>(Resource.Id.statusTextView);
            workTypeTextView = itemView.FindViewById<TextView>(Resource.Id.workTypeTextView);
            departmentTextView = itemView.FindViewById<TextView>(Resource.Id.departmentTextView);
            moreImageButton = itemView.FindViewById<ImageButton>(Resource.Id.moreImageButton);
            layoutRootCardView = itemView.FindViewById<CardView>(Resource.Id.layoutRootCardView);
        }

        /// <summary>
        /// Runs the base subscriptions first, then adds this row's handlers. Each call adds another
        /// delegate, so two calls without an unsubscribe in between would run ShowKebabMenu twice
        /// per tap or long press.
        /// </summary>
        public override void SubscribeForLayoutEvents()
        {
            base.SubscribeForLayoutEvents();

            moreImageButton.Click += MoreImageButtonOnClick;

            layoutRootCardView.LongClick += LayoutRootCardViewOnLongClick;
        }

        /// <summary>
        /// Removes the same method-group delegates that SubscribeForLayoutEvents added. Delegates
        /// built from the same method on the same instance compare equal, so -= finds and detaches
        /// them.
        /// </summary>
        public override void UnsubscribeForLayoutEvents()
        {
            base.UnsubscribeForLayoutEvents();

            moreImageButton.Click -= MoreImageButtonOnClick;

            layoutRootCardView.LongClick -= LayoutRootCardViewOnLongClick;
        }

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<PendingItemViewModel>, PendingItemViewModel> bindingSet)
        {
            // The header background is not a direct value. PendingItemTypeToDrawableConverter
            // turns ItemType into the drawable that is assigned to Background.
            bindingSet.Bind(itemHeaderLayout)
                      .For(v => v.Background).To(vm => vm.ItemType).WithConversion<PendingItemTypeToDrawableConverter>();

            bindingSet.Bind(orderIdTextView)
                      .For(v => v.Text).To(vm => vm.ItemId);

            bindingSet.Bind(createDateTextView)
                     .For(v => v.Text).To(vm => vm.StartTime);

            // The date text and its icon are bound to the same HasStartTime flag, so the icon
            // never appears without its date.
            bindingSet.Bind(createDateTextView)
                     .For(v => v.BindVisible()).To(vm => vm.HasStartTime);

            bindingSet.Bind(createDateImageView)
                     .For(v => v.BindVisible()).To(vm => vm.HasStartTime);

            bindingSet.Bind(companyNameTextView)
                      .For(v => v.Text).To(vm => vm.CompanyName);

            bindingSet.Bind(addressTextView)
                     .For(v => v.Text).To(vm => vm.Address);

            bindingSet.Bind(statusTextView)
                     .For(v => v.Text).To(vm => vm.Status);

            bindingSet.Bind(workTypeTextView)
                     .For(v => v.Text).To(vm => vm.WorkTypeDesc);

            bindingSet.Bind(departmentTextView)
                     .For(v => v.Text).To(vm => vm.DeptDesc);
        }

        /// <summary>
        /// A long press on the whole card opens the same menu as the more button.
        /// </summary>
        private void LayoutRootCardViewOnLongClick(object sender, View.LongClickEventArgs e)
        {
            ShowKebabMenu();
        }

        private void MoreImageButtonOnClick(object sender, EventArgs e)
        {
            ShowKebabMenu();
        }

        private void ShowKebabMenu()
        {
            // The returned task is not awaited, so the click handler returns before the command
            // finishes. The command is passed a null parameter.
            ViewModel.ShowKebabMenuCommand.ExecuteAsync(null);
        }
    }
}
