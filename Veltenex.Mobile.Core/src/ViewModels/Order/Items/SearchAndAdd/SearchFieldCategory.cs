/*
 * Pairs a search-by option's display title with the field key sent to the item search.
 */
namespace Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;

public class SearchFieldCategory
{
    #region Properties
    public string Title { get; set; }
    public string Value { get; set; }
    #endregion

    #region Constructor
    public SearchFieldCategory(string title, string value)
    {
        Title = title;
        Value = value;
    }
    #endregion
}
