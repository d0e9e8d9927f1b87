/*
 * Search-results row that holds only a text and a flag, which the constructor copies from
 * isFoundInOrder into IsTitle.
 */
namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders
{
    public class SearchItemsSectionFeedItemViewModel : SearchItemsFeedItemViewModel
    {
        public SearchItemsSectionFeedItemViewModel(bool isFoundInOrder,
            string text)
        {
            IsTitle = isFoundInOrder;
            Text = text;
        }
        public bool IsTitle { get; init; }
        public string Text { get; init; }
    }
}
