/*
 * Builds one search-result row around a purchase order line blueprint. It shows the item number
 * and description, and wraps two commands supplied by the caller. Adding runs at most once per
 * row, and showing more passes the description on.
 */
using CommunityToolkit.Mvvm.Input;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders
{
    public class SearchItemsForPurchaseOrderItemViewModel : SearchItemsFeedItemViewModel
    {
        public SearchItemsForPurchaseOrderItemViewModel(PoDetailBlueprint poDetailBlueprint,
            IRelayCommand addCommand,
            IRelayCommand showMoreCommand,
            SearchItemDTO costData = null
            )
        {
            Entity = poDetailBlueprint;
            CostData = costData;
            // After the first successful execution IsAddedToPo is true, so repeated taps return
            // early. The caller's command receives this row rather than the blueprint.
            this.AddCommand = new RelayCommand(() =>
            {
                if (IsAddedToPo)
                    return;
                addCommand.Execute(this);
                this.IsAddedToPo = true;
            });
            // The caller's command receives the description text, not the row.
            this.ShowMoreCommand = new RelayCommand(() =>
            {
                showMoreCommand.Execute(Entity.Desc);
            });
        }
        public PoDetailBlueprint Entity { get; }
        public SearchItemDTO CostData { get; }
        public string Title => Entity.ItemNo;
        public string Description => Entity.Desc;
        public int DescriptionMaxLines => 3;
        public string ButtonTitle => Resources.AppStrings.AddToPO;
        
        public string AddedTitle => Resources.AppStrings.Added;
        private bool IsAdded;
        public bool IsAddedToPo
        {
            get => IsAdded;
            set => SetProperty(ref IsAdded, value);
        }
        public IRelayCommand AddCommand { get; }
        public IRelayCommand ShowMoreCommand { get; }
    }
}
