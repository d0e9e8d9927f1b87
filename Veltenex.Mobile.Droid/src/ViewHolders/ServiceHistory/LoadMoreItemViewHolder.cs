/*
 * Renders the trailing "load more" row of the service history list. The button text comes from
 * LoadMoreTitle, a circular progress indicator shows while IsLoading holds, and a tap runs the
 * view model's LoadMoreCommand. The click handler is attached and detached through the base
 * class's layout event hooks, not in the constructor.
 */
using System;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Android.Widget;
using Google.Android.Material.ProgressIndicator;
using Mobile.Core.Mvvm.Common.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.ViewModels.ServiceHistory;

namespace Veltenex.Mobile.Droid.ViewHolders.ServiceHistory
{
    public class LoadMoreItemViewHolder : BaseItemViewHolder<ServiceHistoryLoadMoreItemViewModel>
    {
        private readonly ConstraintLayout loadMoreButtonLayout;
        private readonly Button loadMoreButton;
        private readonly CircularProgressIndicator progressIndicator;

        public LoadMoreItemViewHolder(View itemView) : base(itemView)
        {
            loadMoreButtonLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.loadMoreButtonLayout);
            // The button and indicator are looked up inside loadMoreButtonLayout, not the whole
            // item view, so both stay null when that layout is absent.
            loadMoreButton = loadMoreButtonLayout?.FindViewById<Button>(Resource.Id.loadMoreButton);
            progressIndicator = loadMoreButtonLayout?.FindViewById<CircularProgressIndicator>(Resource.Id.progressIndicator);
        }

        public override void SubscribeForLayoutEvents()
        {
            base.SubscribeForLayoutEvents();

            // This must be paired with the removal in UnsubscribeForLayoutEvents; subscribing
            // twice without it would run LoadMoreCommand twice for each tap.
            loadMoreButton.Click += LoadMoreButtonOnClick;
        }

        public override void UnsubscribeForLayoutEvents()
        {
            base.UnsubscribeForLayoutEvents();

            loadMoreButton.Click -= LoadMoreButtonOnClick;
        }

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<ServiceHistoryLoadMoreItemViewModel>, ServiceHistoryLoadMoreItemViewModel> bindingSet)
        {
            bindingSet.Bind(loadMoreButton)
                      .For(v => v.Text)
                      .To(vm => vm.LoadMoreTitle);

            // One-way binding: the spinner follows IsLoading as it changes.
            bindingSet.Bind(progressIndicator)
                      .For(v => v.BindVisible())
                      .To(vm => vm.IsLoading)
                      .OneWay();
        }

        private void LoadMoreButtonOnClick(object sender, EventArgs e)
        {
            // The command runs with a null parameter on each tap.
            ViewModel.LoadMoreCommand.Execute(null);
        }
    }
}
