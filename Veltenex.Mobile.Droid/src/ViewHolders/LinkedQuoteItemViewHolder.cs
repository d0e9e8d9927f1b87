/*
 * Binds one linked-quote row: the item id, a subtotal, company, address, status, work type and
 * department, all as text. The constructor also gives the header a ghostWhite background and hides
 * the date icon and the more button. No binding here turns those two back on, so they stay hidden
 * on every bind. Only the subtotal view has a visibility binding, tied to ShouldDisplayPrices.
 */
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Android.Views;
using Android.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.LinkedQuotes;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Droid.Utilities;
using Veltenex.Mobile.Droid.Converters;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class LinkedQuoteItemViewHolder : BaseItemViewHolder<LinkedQuoteItemViewModel>
    {
        #region Fields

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

        #endregion

        #region Constructors

        public LinkedQuoteItemViewHolder(View itemView) : base(itemView)
        {
            // Looked up without a type argument because only its background is set. This styling
            // happens once per holder, not on each bind.
            itemHeaderLayout = itemView.FindViewById(Droid.Resource.Id.itemHeader);
            itemHeaderLayout.SetBackgroundColor(Resource.Color.ghostWhite.GetColor());
            orderIdTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.orderIdTextView);
            createDateTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.createDateTextView);
            createDateImageView = itemView.FindViewById<ImageView>(Droid.Resource.Id.createDateImageView);
            // Hidden for the holder's lifetime, since the date slot shows a subtotal rather than a
            // date.
            createDateImageView.Visibility = ViewStates.Gone;
            companyNameTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.companyNameTextView);
            addressTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.addressTextView);
            statusTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.statusTextView);
            workTypeTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.workTypeTextView);
            departmentTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.departmentTextView);
            moreImageButton = itemView.FindViewById<ImageButton>(Droid.Resource.Id.moreImageButton);
            // Hidden for the holder's lifetime; this row offers no more actions.
            moreImageButton.Visibility = ViewStates.Gone;
        }

        #endregion

        #region Base Override

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<LinkedQuoteItemViewModel>, LinkedQuoteItemViewModel> bindingSet)
        {
            bindingSet.Bind(orderIdTextView)
                      .For(v => v.Text)
                      .To(vm => vm.ItemId);

            // The view named for a create date receives SubTotal. The next binding hides or shows
            // it with ShouldDisplayPrices, so prices can be withheld without touching the other
            // fields.
            bindingSet.Bind(createDateTextView)
                      .For(v => v.Text)
                      .To(vm => vm.SubTotal);

            bindingSet.Bind(createDateTextView)
                      .For(v => v.BindVisible())
                      .To(vm => vm.ShouldDisplayPrices);

            // Each remaining field is a plain one-way text binding with no conversion.
            bindingSet.Bind(companyNameTextView)
                      .For(v => v.Text)
                      .To(vm => vm.CompanyName);

            bindingSet.Bind(addressTextView)
                      .For(v => v.Text)
                      .To(vm => vm.Address);

            bindingSet.Bind(statusTextView)
                      .For(v => v.Text)
                      .To(vm => vm.Status);

            bindingSet.Bind(workTypeTextView)
                      .For(v => v.Text)
                      .To(vm => vm.WorkTypeDesc);

            bindingSet.Bind(departmentTextView)
                      .For(v => v.Text)
                      .To(vm => vm.DeptDesc);
        }

        #endregion
    }
}
