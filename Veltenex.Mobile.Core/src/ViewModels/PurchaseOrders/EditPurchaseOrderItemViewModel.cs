/*
 * Edits a single purchase order line passed in through Param and reports the outcome over the
 * message bus instead of saving it directly. Saving merges the edited description, quantity, price
 * and extended value into a copy of the original line and publishes it under the original line's
 * Id. Deleting asks for confirmation in an action sheet and publishes the same message type with a
 * null item. Both paths close the page through ClosePage, which switches off unsaved-change
 * tracking first.
 */
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Messages;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders;

public class EditPurchaseOrderItemViewModel : BaseEditPurchaseOrderItemViewModel, IPageParameter<EditPoItemNavParameter>
{
    /// <summary>
    /// Set only by ClosePage; once true, ShouldTrackUnsavedChanges returns false.
    /// </summary>
    private bool ManualGoBack;

    [Inject]
    public required IActionSheetService ModalActionSheetService { get; set; }
    
    protected override PoDetailBlueprint GetPoItem() => Param.PoItem;

    public EditPoItemNavParameter Param { get; set; }

    protected override async Task AddOrUpdate()
    {
        var updatedDetail = PoDetailBlueprint.UpdateBluePrintWithNewDetails(Param.PoItem, DetailItem.Desc, DetailItem.QtyOrd, DetailItem.Price, DetailItem.Extended);

        // Subscribers find the line to replace by the original Id, not by anything in the updated
        // detail.
        BusManager.Publish(new PurchaseOrderItemUpdatedMessage(Param.PoItem.Id, updatedDetail, this));

        ClosePage();

        // The success toast appears half a second after the page has been closed.
        await Task.Delay(500);

        Toast.ShowToast(AppStrings.ItemEdited, CoreToastLength.Long, CoreToastTheme.Success);
    }

    private void ClosePage()
    {
        ManualGoBack = true;

        GoBack();
    }

    /// <summary>
    /// Saving needs both the base validation and a real difference from the original line.
    /// </summary>
    protected override bool CanSaveChanges()
    {
        var canSaveChanges = base.CanSaveChanges();
        
        var hasUnsavedChanges = CheckIfHasUnsavedChanges();

        return canSaveChanges && hasUnsavedChanges;
    }

    protected override bool ShouldTrackUnsavedChanges()
        => !ManualGoBack;

    /// <summary>
    /// An empty price counts as 0, so clearing a price of 12.50 counts as a change. An empty
    /// quantity never counts as one. Descriptions are compared with current-culture rules.
    /// </summary>
    protected override bool CheckIfHasUnsavedChanges()
    {
        var originalItem = Param.PoItem;

        bool priceIsNotEqualAsConnected = originalItem.Price != (PriceValue.TryGetValue(out var price) ? price : decimal.Zero),
            quantityIsNotEqualAsConnected = QtyValue.TryGetValue(out var qty) && originalItem.Qty != qty,
            descriptionIsNotEqualAsConnected =
                !string.Equals(DescriptionValue, originalItem.Desc, StringComparison.CurrentCulture);

        return priceIsNotEqualAsConnected || quantityIsNotEqualAsConnected || descriptionIsNotEqualAsConnected;
    }

    protected override async void TryDeleteItem()
    {
        // If the sheet is dismissed without an action, or an action other than Delete is chosen,
        // nothing is published and the page stays open.
        var shouldDelete = await ModalActionSheetService.ShowOrderItemsDeleteActionSheetAsync(DetailItem.ItemNo);

        if (shouldDelete.TryGetValue(out var action) 
            && action == OrderItemsActionType.Delete)
        {
            // A null Item tells subscribers that the line was removed.
            BusManager.Publish(new PurchaseOrderItemUpdatedMessage(Param.PoItem.Id, Item: null, this));

            ClosePage();

            Toast.ShowToast(AppStrings.ItemDeleted, CoreToastLength.Long, CoreToastTheme.Success);
        }
    }
}
