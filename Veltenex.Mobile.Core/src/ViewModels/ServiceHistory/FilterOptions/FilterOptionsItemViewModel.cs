/*
 * One row of the filter options list, holding its list position and text; SetIsSelected sets
 * IsSelected and then raises a change notification for it so a bound view updates.
 */
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory.FilterOptions
{
    public class FilterOptionsItemViewModel : SMSelectableFeedItemViewModel
    {
        public int Index { get; }
        public string Text { get; }

        public FilterOptionsItemViewModel(int index, string text, bool selected)
        {
            Index = index;
            Text = text;
            IsSelected = selected;
        }

        public void SetIsSelected(bool newValue)
        {
            IsSelected = newValue;
            OnPropertyChanged(nameof(IsSelected));
        }
    }
}
