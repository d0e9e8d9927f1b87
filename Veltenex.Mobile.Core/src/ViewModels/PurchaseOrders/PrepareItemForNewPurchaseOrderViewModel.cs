using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders
{
    /// <summary>
    /// Prepares an item in search results for the purchase order
    /// This view preares object with us to be linked to a purchase order
    /// </summary>
    public class PrepareItemForNewPurchaseOrderViewModel : BaseEditPurchaseOrderItemViewModel, IPageParameter<LinkItemToPoParameter>
    {

        protected override PoDetailBlueprint GetPoItem()
        {
            return Param.PoItem;
        }
        public LinkItemToPoParameter Param { get; set; }
        public string AddToPoString => Resources.AppStrings.AddToPO;

        /// <summary>
        /// Builds a fresh blueprint from the incoming item plus the values in DetailItem and hands
        /// it to the create-order screen instead of saving here. The work order link passes through
        /// unchanged.
        /// </summary>
        protected override Task AddOrUpdate()
        {
            var item = Param.PoItem;
            // Inject the WO if user has Opened this View Model From the WOP
            var newPOBluePrint = PoDetailBlueprint.UpdateBluePrintWithNewDetails(item
                , DetailItem.Desc
                , DetailItem.QtyOrd
                , DetailItem.Price
                , DetailItem.Extended);
            
            var param = new CreateNewPoParameter()
            {
                PoItem = newPOBluePrint,
                ShouldUseBackNavigation = false,
                WorkOrderId = Param.WorkOrderId
            };
            // The task is already complete when returned, so callers do not wait for the
            // navigation.
            NavigateTo(param, NavigationRoutes.CreateNewPurchaseOrder);
            return Task.CompletedTask;
        }
    }
}
