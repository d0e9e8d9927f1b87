/*
 * Order item edit screen that supplies its layout and names the container for error banners.
 */
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.Details
{
    public class OrderItemDetailEditFragment : BaseItemDetailEditFragment<OrderItemDetailEditViewModel>
    {
        protected override int ResourceLayoutId => Resource.Layout.veltenex_fragment_order_item_detail_edit_layout;

        protected override void ViewModelCreated()
        {
            // Assigned before the base call, so base setup already sees the banner container.
            ViewModel.ErrorBannerContainerIdentifier = Resource.Id.item_detail_banner_container;
            base.ViewModelCreated();
        }
    }
}
