/*
 * Input for the filter options list: the filter being edited, the page title, the default entry's
 * text, the options to choose from, and the selected option's index into Options, with a negative
 * value meaning the default.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory.FilterOptions
{
    public class FilterOptionsParameter
    {
        public FilterType FilterType;
        public string Title;
        public string DefaultOption;
        public IEnumerable<string> Options;
        public int SelectedOption;

        public FilterOptionsParameter(FilterType filterType, string title, string defaultOption, IEnumerable<string> options, int selectedOption)
        {
            FilterType = filterType;
            Title = title;
            DefaultOption = defaultOption;
            Options = options;
            SelectedOption = selectedOption;
        }
    }
}
