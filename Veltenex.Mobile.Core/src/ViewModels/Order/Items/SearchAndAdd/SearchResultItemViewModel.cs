/*
 * Row model for one search result, showing the item's number and description. It wraps the
 * screen's shared commands: the Add button passes this row to the parent, and Show more passes the
 * item's description.
 */
using CommunityToolkit.Mvvm.Input;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;

public class SearchResultItemViewModel : SMFeedItemViewModel
{
    #region Public properties
    public SearchItemDTO Entity { get; }

    public string Title => Entity.ItemNo;
    public string Description => Entity.Description;
    public int DescriptionMaxLines => 3;
    public string ButtonTitle => AppStrings.Add;

    public bool IsLast { get; set; }

    public IRelayCommand AddCommand { get; }
    public IRelayCommand ShowMoreCommand { get; }

    #endregion

    public SearchResultItemViewModel(SearchItemDTO entity, IRelayCommand addCommand, IRelayCommand showMoreCommand)
    {
        Entity = entity;
        // Capturing this lets the single parent AddCommand know which row was tapped.
        AddCommand = new RelayCommand(() =>
        {
            addCommand.Execute(this);
        });

        ShowMoreCommand = new RelayCommand(() =>
        {
            showMoreCommand.Execute(Entity.Description);
        });
    }
}
