/*
 * Shows a single-choice list of filter options with a default entry placed first, and reports the
 * choice over the message bus as a FilterOptionSelectedMessage. List positions are the caller's
 * option indexes shifted up by one, and position 0 is the default; the shift is undone before
 * publishing. Tapping an item publishes that choice and closes the page. Leaving through GoBack
 * publishes the default, which arrives as no result.
 */
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory.FilterOptions
{
    public class FilterOptionsListViewModel : SMBaseFeedViewModel<FilterOptionsItemViewModel>, IPageParameter<FilterOptionsParameter>
    {
        private int SelectedIndex;
        private const int DefaultSelection = 0;
        public FilterOptionsParameter Param { get; set; }
        public override int ClickDelayMs { get; protected set; }
        public string Title => Param.Title;

        public FilterOptionsListViewModel() { }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            PopulateList();
        }

        protected override void GoBack()
        {
            NotifySelection();
            base.GoBack();
        }

        protected override async Task OnItemSelectedAsync(FilterOptionsItemViewModel item)
        {
            await base.OnItemSelectedAsync(item);
            UpdateNewSelection(item);
            NotifySelection(item.Index);
            await Task.Delay(100);
            // Calls base.GoBack directly so the overridden GoBack does not publish a second,
            // default selection after the one just sent.
            base.GoBack();
        }

        private void PopulateList()
        {
            var options = Param.Options.Prepend(Param.DefaultOption);
            var selectedIndex = Param.SelectedOption;
            // A negative SelectedOption selects the default entry; otherwise the caller's index
            // moves up by one, so SelectedOption 2 marks list position 3.
            SelectedIndex = selectedIndex >= 0 ? selectedIndex + 1 : DefaultSelection;

            var itemVms = options.Select((o, i) => new FilterOptionsItemViewModel(i, o, i == SelectedIndex));
            ItemsCollection.ReplaceWith(itemVms);
        }

        private void UpdateNewSelection(FilterOptionsItemViewModel item)
        {
            // Relies on each item's Index matching its position in ItemsCollection to unmark the
            // previous choice.
            ItemsCollection[SelectedIndex].SetIsSelected(false);
            SelectedIndex = item.Index;
            item.SetIsSelected(true);
        }

        /// <summary>
        /// Sends a message with the result of the selection.
        /// Sends no result if the default option is selected (index 0).
        /// </summary>
        /// <param name="index">The selected index.</param>
        private void NotifySelection(int index = DefaultSelection)
        {
            var result = index == DefaultSelection ? OptionalResult<int>.None : (OptionalResult<int>)(index - 1);
            var message = new FilterOptionSelectedMessage(this, Param.FilterType, result);
            BusManager.Publish(message);
        }
    }
}
