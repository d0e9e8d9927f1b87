/*
 * Builds menus of action sheet items and shows them on an injected action sheet. Each item pairs
 * an enum action value with a localized label. Each public method returns the presenter's task,
 * whose result type wraps the action type for that menu. Menus that never change are kept in
 * readonly arrays created once per service instance. Menus whose labels or length depend on
 * arguments are built fresh on each call. One method uses the text modal sheet instead. The class
 * keeps no state besides the two injected sheets and the fixed arrays, so its methods can be
 * called in any order.
 */
using System;
using System.Threading.Tasks;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.ActionSheet;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services.ActionSheet;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using static Mobile.Core.Utilities.ActionSheet.ActionSheetExtensions;
namespace Veltenex.Mobile.Core.Services
{
    public class ActionSheetService : IActionSheetService
    {
        /// <summary>
        /// The global:: prefix is needed because inside namespace Veltenex.Mobile.Core.Services a
        /// bare "Mobile" would resolve to Veltenex.Mobile first, not to the top-level Mobile
        /// namespace.
        /// </summary>
        private readonly global::Mobile.Core.Utilities.ActionSheet.IActionSheet SmActionSheet;
        /// <summary>
        /// Used only by ShowNoteEditModalTextSheetAsync; every other method goes through
        /// SmActionSheet.
        /// </summary>
        private readonly ITextModalSheet SmTextModalSheet;

        public ActionSheetService(global::Mobile.Core.Utilities.ActionSheet.IActionSheet smActionSheet, ITextModalSheet smTextModalSheet)
        {
            SmActionSheet = smActionSheet;
            SmTextModalSheet = smTextModalSheet;
        }

        /// <summary>
        /// Field initializers run once per instance, so every call that shows this menu passes the
        /// same array object. This two-item menu is chosen by ShowOrderDetailsActionSheetAsync when
        /// the target is not an order or is a new follow-up order.
        /// </summary>
        private readonly ActionSheetItem<OrderDetailsActionType>[] QuoteDetailsItems = new ActionSheetItem<OrderDetailsActionType>[]
        {
            GetActionSheetItem(OrderDetailsActionType.Mail, AppStrings.EmailSummary),
            GetActionSheetItem(OrderDetailsActionType.ServiceHistory, AppStrings.ViewServiceHistory)
        };

        private readonly ActionSheetItem<OrderNoteActionType>[] OrderNoteItems = new ActionSheetItem<OrderNoteActionType>[]
{
            GetActionSheetItem(OrderNoteActionType.Delete, AppStrings.DeleteNote)
};
        private readonly ActionSheetItem<AppointmentDetailsActionType>[] AppointmentDetailsItems = new ActionSheetItem<AppointmentDetailsActionType>[]
        {
            GetActionSheetItem(AppointmentDetailsActionType.Edit, AppStrings.EditAppointment)
        };

        private readonly ActionSheetItem<OrderSummaryEditActionType>[] SummaryEditItems = new ActionSheetItem<OrderSummaryEditActionType>[]
        {
            GetActionSheetItem(OrderSummaryEditActionType.Contact, AppStrings.EditContact),
            GetActionSheetItem(OrderSummaryEditActionType.Summary, AppStrings.EditSummary)
        };

        private readonly ActionSheetItem<OrderDocumentActionType>[] DocumentEditItems = new ActionSheetItem<OrderDocumentActionType>[]
{
             GetActionSheetItem(OrderDocumentActionType.Edit, AppStrings.EditFile),
            GetActionSheetItem(OrderDocumentActionType.Delete, AppStrings.Delete)
};

        private readonly ActionSheetItem<OrderDocumentActionType>[] DocumentDownloadItems = new ActionSheetItem<OrderDocumentActionType>[]
        {
            GetActionSheetItem(OrderDocumentActionType.Download, AppStrings.Download)
        };

        private readonly ActionSheetItem<PurchaseOrderDocumentActionType>[] PoDocumentItems = new ActionSheetItem<PurchaseOrderDocumentActionType>[]
        {
            GetActionSheetItem(PurchaseOrderDocumentActionType.TakePhoto, AppStrings.TakePhoto),
            GetActionSheetItem(PurchaseOrderDocumentActionType.PickFromGallery, AppStrings.PickFromGallery)
        };

        private readonly ActionSheetItem<OrderTransactionActionType>[] OrderTransactionItems = new ActionSheetItem<OrderTransactionActionType>[]
{
            GetActionSheetItem(OrderTransactionActionType.Delete, AppStrings.DeleteTransaction)
};

        private readonly ActionSheetItem<OrderItemsActionType>[] OrderItemsDeleteItems = new ActionSheetItem<OrderItemsActionType>[]
        {
            GetActionSheetItem(OrderItemsActionType.Delete, AppStrings.DeleteItem)
        };

        private readonly ActionSheetItem<PendingItemActionType>[] WarehousesInventoryItems = new ActionSheetItem<PendingItemActionType>[]
{
            GetActionSheetItem(PendingItemActionType.Call, AppStrings.CallText)
};

        private readonly ActionSheetItem<OrderFormsActionType>[] OrderFormsDeleteItems = new ActionSheetItem<OrderFormsActionType>[]
        {
            GetActionSheetItem(OrderFormsActionType.Delete, AppStrings.Delete)
        };


        /// <summary>
        /// The call label gets the contact in parentheses only when the name has visible text. For
        /// a name "X" the label is CallText + " (X)". For a null or blank name it is CallText + "
        /// ", and TrimEnd then removes the trailing space.
        /// </summary>
        private ActionSheetItem<PendingItemActionType>[] GetPendingItems(string contactName)
        {
            contactName = string.IsNullOrWhiteSpace(contactName) ? string.Empty : "(" + contactName + ")";
            return new ActionSheetItem<PendingItemActionType>[]
            {
                GetActionSheetItem(PendingItemActionType.Call, (AppStrings.CallText + " " + contactName).TrimEnd()),
                GetActionSheetItem(PendingItemActionType.Direction, AppStrings.DirectionsText)
            };
        }

        /// <summary>
        /// The address is passed as the sheet title. A new item array is built on every call
        /// because the call label depends on the contact name.
        /// </summary>
        public Task<OptionalResult<PendingItemActionType>> ShowPendingItemActionSheetAsync(string address, string contactName)
             => SmActionSheet.ShowActionSheetAsync(address, GetPendingItems(contactName));

        public Task<OptionalResult<OrderDetailsActionType>> ShowOrderDetailsActionSheetAsync(string address, bool isOrder, bool isNewFollowUpOrder, int numberOfLinkedQuotes)
        {
            // A quote (isOrder false) or a new follow-up order gets the shorter fixed menu, even
            // if numberOfLinkedQuotes is set. Only an existing order gets the four-item menu.
            if (!isOrder || isNewFollowUpOrder)
            {
                return SmActionSheet.ShowActionSheetAsync(address, QuoteDetailsItems);
            }
            return SmActionSheet.ShowActionSheetAsync(address, GetOrderDetailsItems(numberOfLinkedQuotes));
        }

        /// <summary>
        /// Item order is mail, linked quotes, follow-up, service history. The linked-quotes item
        /// carries a text accessory with the count only when the count is above zero. For example,
        /// 3 shows "3", while 0 or a negative value shows the plain label.
        /// </summary>
        private ActionSheetItem<OrderDetailsActionType>[] GetOrderDetailsItems(int numberOfLinkedQuotes)
        {
            return new ActionSheetItem<OrderDetailsActionType>[]
            {
                GetActionSheetItem(OrderDetailsActionType.Mail, AppStrings.EmailSummary),
                numberOfLinkedQuotes > 0 ?
                GetActionSheetItem(OrderDetailsActionType.LinkedQuotes, AppStrings.ViewAddAQuote, new ActionSheetItemTextAccessory(numberOfLinkedQuotes.ToString())) :
                GetActionSheetItem(OrderDetailsActionType.LinkedQuotes, AppStrings.ViewAddAQuote),
                GetActionSheetItem(OrderDetailsActionType.FollowUp, AppStrings.CreateFollowUpOrder),
                GetActionSheetItem(OrderDetailsActionType.ServiceHistory, AppStrings.ViewServiceHistory)
            };
        }

        /// <summary>
        /// The named argument skips the title parameter, so the presenter's default title applies.
        /// The other title-less methods below work the same way.
        /// </summary>
        public Task<OptionalResult<OrderNoteActionType>> ShowOrderNoteActionSheetAsync()
            => SmActionSheet.ShowActionSheetAsync(items: OrderNoteItems);

        public Task<OptionalResult<AppointmentDetailsActionType>> ShowAppointmentDetailsActionSheetAsync()
            => SmActionSheet.ShowActionSheetAsync(items: AppointmentDetailsItems);

        /// <summary>
        /// The existing note is passed in together with the placeholder text and the delete label,
        /// confirmation text and button text. The result wraps a string rather than an enum action.
        /// </summary>
        public Task<OptionalResult<string>> ShowNoteEditModalTextSheetAsync(string note)
            => SmTextModalSheet.ShowEditableTextSheetAsync(note, AppStrings.AppointmentNoteEditPlaceholder,
                AppStrings.DeleteNote, AppStrings.DeleteNoteConfirmation, AppStrings.Delete);

        public Task<OptionalResult<OrderSummaryEditActionType>> ShowEditSummaryActionSheetAsync()
            => SmActionSheet.ShowActionSheetAsync(items: SummaryEditItems);

        public Task<OptionalResult<OrderDocumentActionType>> ShowModifyDocumentActionSheetAsync()
            => SmActionSheet.ShowActionSheetAsync(items: DocumentEditItems);

        public Task<OptionalResult<OrderDocumentActionType>> ShowDownloadDocumentActionSheetAsync()
            => SmActionSheet.ShowActionSheetAsync(items: DocumentDownloadItems);

        /// <summary>
        /// The caller's title heads a single delete-transaction item.
        /// </summary>
        public Task<OptionalResult<OrderTransactionActionType>> ShowDeleteTransactionSheetAsync(string title)
            => SmActionSheet.ShowActionSheetAsync(title, OrderTransactionItems);

        /// <summary>
        /// The item id itself is shown as the sheet title.
        /// </summary>
        public Task<OptionalResult<OrderItemsActionType>> ShowOrderItemsDeleteActionSheetAsync(string itemId)
            => SmActionSheet.ShowActionSheetAsync(itemId, OrderItemsDeleteItems);

        /// <summary>
        /// Exactly one item is offered: Attach when attach is true, otherwise Detach.
        /// </summary>
        public Task<OptionalResult<OrderSystemsActionType>> ShowOrderSystemActionSheetAsync(string type, bool attach)
        {
            var action = attach ? GetActionSheetItem(OrderSystemsActionType.Attach, AppStrings.Attach) :
                GetActionSheetItem(OrderSystemsActionType.Detach, AppStrings.Detach);
            return SmActionSheet.ShowActionSheetAsync(type, new ActionSheetItem<OrderSystemsActionType>[]
            {
                action
            });
        }

        /// <summary>
        /// Unlike ShowOrderSystemActionSheetAsync, this menu always offers Attach and never Detach.
        /// </summary>
        public Task<OptionalResult<OrderSystemsActionType>> ShowOrderDocumentSystemLinkActionSheetAsync(string type)
        => SmActionSheet.ShowActionSheetAsync(type, new ActionSheetItem<OrderSystemsActionType>[]
{
                GetActionSheetItem(OrderSystemsActionType.Attach, AppStrings.Attach)
});

        public Task<OptionalResult<OrderFormsActionType>> ShowDeleteFormActionSheetAsync(string title)
            => SmActionSheet.ShowActionSheetAsync(title, OrderFormsDeleteItems);

        public Task<OptionalResult<PendingItemActionType>> ShowWarehousesInventoryActionSheetAsync(string name,
            string address)
        {
            // IsNullOrEmpty treats a null address like an empty one, so the title is just the
            // name. Otherwise the address goes on a second line below the name.
            var title = string.IsNullOrEmpty(address) ?
                    name : name + Environment.NewLine + address;
            return SmActionSheet.ShowActionSheetAsync(title, WarehousesInventoryItems);
        }

        /// <summary>
        /// The contact name becomes the title, but the call label shows the phone number. An empty
        /// phone leaves CallText + " ", and TrimEnd strips the trailing space. Only HasResult is
        /// returned, so the caller learns whether a result came back but not which action it was.
        /// </summary>
        public async Task<bool> ShowCallActionSheetAsync(string contactName, string contactPhone)
        {
            var result = await SmActionSheet.ShowActionSheetAsync(contactName, new ActionSheetItem<PendingItemActionType>[]
            {
                GetActionSheetItem(PendingItemActionType.Call, (AppStrings.CallText + " " + contactPhone).TrimEnd())
            });
            return result.HasResult;
        }

        public Task<OptionalResult<LinkItemToPurchaseOrderActionType>> ShowLinkItemToPoActionSheetAsync(int numberOfExistingPurchaseOrders)
        {
            // With one or more existing purchase orders, the link option comes first and shows the
            // count as an accessory, followed by CreateNew. With zero or fewer, CreateNew is the
            // only choice.
            var items = numberOfExistingPurchaseOrders > 0
                ? new ActionSheetItem<LinkItemToPurchaseOrderActionType>[]
                {
                    GetActionSheetItem(LinkItemToPurchaseOrderActionType.LinkToExistingPo, AppStrings.LinkToExistingPo, new ActionSheetItemTextAccessory(numberOfExistingPurchaseOrders.ToString())),
                    GetActionSheetItem(LinkItemToPurchaseOrderActionType.CreateNew, AppStrings.CreateNew)
                }
                : new ActionSheetItem<LinkItemToPurchaseOrderActionType>[]
                {
                    GetActionSheetItem(LinkItemToPurchaseOrderActionType.CreateNew, AppStrings.CreateNew)
                };
            // The sheet has no title.
            return SmActionSheet.ShowActionSheetAsync(null, items);
        }

        /// <summary>
        /// Offers the photo and gallery choices with no title, from an array built once per
        /// instance.
        /// </summary>
        public Task<OptionalResult<PurchaseOrderDocumentActionType>> ShowPurchaseOrderDocumentActionSheetAsync()
            => SmActionSheet.ShowActionSheetAsync(items: PoDocumentItems);
    }
}
