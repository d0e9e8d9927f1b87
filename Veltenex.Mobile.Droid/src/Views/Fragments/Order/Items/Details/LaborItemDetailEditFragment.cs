/*
 * Labor item edit screen that reuses the labor base fragment for LaborItemDetailEditViewModel,
 * adding only its layout.
 */
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.Details
{
    public class LaborItemDetailEditFragment : BaseLaborItemDetailEditFragment<LaborItemDetailEditViewModel>
    {
        protected override int ResourceLayoutId => Resource.Layout.veltenex_fragment_labor_item_detail_edit_layout;
    }
}
