/*
 * Builds the tile row shown under an order header from a fixed list of titled action types. It
 * drops the tiles the session does not allow and marks the current page's tile as selected.
 * Session flags are read on each call, so the result reflects storage at the time the header is
 * built.
 */
using System.Collections.Generic;
using System.Linq;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Resources;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Abstract
{
    public class OrderActionItemsProvider
    {
        [Inject]
        public ISmSessionStorage SmSessionStorage { get; set; }
        
        public OrderActionItemsProvider()
        {
            // Fills the injected session storage during construction, so instances created with
            // new still receive it.
            TinyIoCContainer.Current.BuildUp(this);
        }

        public List<ActionItemViewModel> GetActionItems(OrderActionType selectedType)
        {
            // The Forms tile needs forms access and the Payments tile needs DisplayPrices. Every
            // other tile always appears, in TileActions order.
            var areFormsAvailable = SmSessionStorage.HasAccessToForms;
            var shouldDisplayFormsTab = SmSessionStorage.DisplayPrices;
            
            return TileActions
                .Where(tile => areFormsAvailable || tile.ActionType != OrderActionType.Forms)
                .Where(tile => shouldDisplayFormsTab || tile.ActionType != OrderActionType.Payments)
                .Select(ta =>
                {
                    var (title, type) = ta;
                    // Exactly one tile is selected when selectedType survives the filters; none is
                    // selected if that tile was filtered out.
                    return new ActionItemViewModel(title, type, type == selectedType);
                })
                .ToList();
        }
        
        // List of the actions along with their titles
        static readonly List<(string Title, OrderActionType ActionType)> TileActions = new List<(string Title, OrderActionType ActionType)>
        {
            (AppStrings.Items, OrderActionType.Items),
            (AppStrings.Notes, OrderActionType.Notes),
            (AppStrings.Systems, OrderActionType.Systems),
            (AppStrings.Documents, OrderActionType.Documents),
            (AppStrings.Forms, OrderActionType.Forms),
            (AppStrings.Signatures, OrderActionType.Signatures),
            (AppStrings.Payments, OrderActionType.Payments),
        };
    }
}
