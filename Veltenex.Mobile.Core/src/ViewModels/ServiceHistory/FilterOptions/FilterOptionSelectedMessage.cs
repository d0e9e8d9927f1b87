/*
 * Bus message carrying which filter changed and the chosen option's index, where no result stands
 * for the default option.
 */
using Mobile.Core.Bus;
using Mobile.Core.Utilities;

namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory.FilterOptions
{
    public class FilterOptionSelectedMessage : TinyMessageBase
    {
        public FilterType FilterType { get; }
        public OptionalResult<int> Result { get; }

        public FilterOptionSelectedMessage(object sender, FilterType filterType, OptionalResult<int> result) : base(sender)
        {
            FilterType = filterType;
            Result = result;
        }
    }
}
