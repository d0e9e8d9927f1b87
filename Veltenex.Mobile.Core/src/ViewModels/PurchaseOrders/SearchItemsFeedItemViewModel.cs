/*
 * Base for search-result rows, adding a settable flag that marks the last row.
 */
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders
{
    public abstract class SearchItemsFeedItemViewModel : SMFeedItemViewModel
    { 
        public bool IsLast { get; set; }
    }
}
