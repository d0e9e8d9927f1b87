/*
 * Chip model holding a bindable title, a fixed action type and an applied state. Main chips start
 * applied, and other chips start unapplied.
 */
using Mobile.Core.Mvvm.Common.ViewModels;

namespace Veltenex.Mobile.Core.ViewModels.Common
{
    public class ChipItemViewModel : FeedItemViewModel
    {
        private bool isApplied;
        private string title;

        public ChipItemViewModel(string title, ChipActionType actionType, bool isMainItem)
        {
            IsMainItem = isMainItem;
            Title = title;
            ActionType = actionType;
            IsApplied = isMainItem;
        }

        public bool IsMainItem { get; }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public ChipActionType ActionType { get; }

        public bool IsApplied
        {
            get => isApplied;
            set => SetProperty(ref isApplied, value);
        }
    }
}
