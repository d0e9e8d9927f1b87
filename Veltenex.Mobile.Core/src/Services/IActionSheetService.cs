/*
 * Shows action sheets for orders, documents, notes, systems, purchase orders and pending items.
 * Each returns the chosen entry as an OptionalResult of one of the ActionSheet enums. The
 * exceptions are the note edit sheet, which yields text, and the call sheet, which yields a bool.
 * Arguments such as addresses, contact names, titles, and counts of linked quotes or existing
 * purchase orders go into the sheet being shown.
 */
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;

namespace Veltenex.Mobile.Core.Services;

public interface IActionSheetService
{
    Task<OptionalResult<PendingItemActionType>> ShowPendingItemActionSheetAsync(string address, string contactName);
    Task<OptionalResult<OrderDetailsActionType>> ShowOrderDetailsActionSheetAsync(string address, bool isOrder, bool isNewFollowUpOrder, int numberOfLinkedQuotes);
    Task<OptionalResult<OrderNoteActionType>> ShowOrderNoteActionSheetAsync();
    Task<OptionalResult<AppointmentDetailsActionType>> ShowAppointmentDetailsActionSheetAsync();
    Task<OptionalResult<string>> ShowNoteEditModalTextSheetAsync(string note);
    Task<OptionalResult<OrderSummaryEditActionType>> ShowEditSummaryActionSheetAsync();
    Task<OptionalResult<OrderDocumentActionType>> ShowModifyDocumentActionSheetAsync();
    Task<OptionalResult<OrderDocumentActionType>> ShowDownloadDocumentActionSheetAsync();
    Task<OptionalResult<OrderTransactionActionType>> ShowDeleteTransactionSheetAsync(string title);
    Task<OptionalResult<OrderItemsActionType>> ShowOrderItemsDeleteActionSheetAsync(string itemId);
    Task<OptionalResult<OrderSystemsActionType>> ShowOrderSystemActionSheetAsync(string type, bool isAttach);
    /// <summary>
    /// Returns OrderSystemsActionType, the same choices the order system sheet offers.
    /// </summary>
    Task<OptionalResult<OrderSystemsActionType>> ShowOrderDocumentSystemLinkActionSheetAsync(string type);
    Task<OptionalResult<OrderFormsActionType>> ShowDeleteFormActionSheetAsync(string title);
    /// <summary>
    /// Returns PendingItemActionType, so callers get the same Call and Direction values as from the
    /// pending item sheet.
    /// </summary>
    Task<OptionalResult<PendingItemActionType>> ShowWarehousesInventoryActionSheetAsync(string name, string address);
    Task<bool> ShowCallActionSheetAsync(string contactName, string contactPhone);
    Task<OptionalResult<LinkItemToPurchaseOrderActionType>> ShowLinkItemToPoActionSheetAsync(int numberOfExistingPurchaseOrders);
    Task<OptionalResult<PurchaseOrderDocumentActionType>> ShowPurchaseOrderDocumentActionSheetAsync();
}
