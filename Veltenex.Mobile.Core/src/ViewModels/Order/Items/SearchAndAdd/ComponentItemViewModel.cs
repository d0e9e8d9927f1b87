/*
 * Row model for one template component in the add-template list, selectable through its base
 * class. It holds the component data and an editable Quantity seeded from the entity. It turns the
 * shared show-more command into a per-row command that passes this component's description.
 */
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;

public class ComponentItemViewModel : SMSelectableFeedItemViewModel
{
    #region Public properties
    public SearchItemComponentDTO Entity { get; }

    public string ItemNumber => Entity.ItemNo;
    public string Desсription => Entity.Description;
    public string MoreButtonTitle => AppStrings.More;
    public string QuantityString => AppStrings.Qty;

    public OptionalResult<decimal>  Quantity { get; set; }

    public IRelayCommand ShowMoreCommand { get; set; }
    #endregion

    #region Constructor
    public ComponentItemViewModel(
        SearchItemComponentDTO entity,
        IRelayCommand<string> showMoreCommand)
    {
        Entity = entity;
        Quantity = Entity.Quantity;

        ShowMoreCommand = new RelayCommand(() =>
        {
            showMoreCommand.Execute(Entity.Description);
        });
    }
    #endregion
}
