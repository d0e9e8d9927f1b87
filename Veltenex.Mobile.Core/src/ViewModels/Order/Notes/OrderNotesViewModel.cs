/*
 * Shows the notes of the order given by Param and reloads them whenever an
 * OrderNotesUpdatedMessage arrives, then shows that message's text as a toast. Creating a note
 * first asks for a note type in a radio-button dialog and then opens the edit page in create mode
 * with that type. Selecting a note opens the same page in edit mode, passing along the history
 * flag and the status. Removing a note goes through an action sheet and a confirmation dialog,
 * deletes the note through the note manager, and then calls the update handler directly.
 */
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Note;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Notes;

public class OrderNotesViewModel : BaseOrderHeaderFeedViewModel<OrderNoteItemViewModel>
{
    [Inject]
    public IActionSheetService ActionSheetService { get; set; }

    [Inject]
    public INoteManager NoteManager { get; set; }

    [Inject]
    public IUserManager UserManager { get; set; }

    [Inject]
    public IDialog Dialog { get; set; }

    public IAsyncRelayCommand CreateNoteCommand { get; }

    public IAsyncRelayCommand<OrderNoteItemViewModel> RemoveNoteCommand { get; }

    public override string EmptyViewTitle => AppStrings.NoNotesTitle;

    private string CurrentUserName { get; }

    public override string EmptyViewDescription => AppStrings.NoNotesDescription;

    /// <summary>
    /// The kebab menu title is the order's full address, or null when the order has no address.
    /// </summary>
    protected override string GetKebabMenuTitle()
    {
        return CurrentOrder.Address?.GetFullAddress();
    }

    public OrderNotesViewModel()
    {
        Title = AppStrings.Notes;
        // The username is captured once and used for the historical removal check.
        LastLoggedInUser lastLoggedInUser = UserManager.GetLastLoggedInUser();
        CurrentUserName = lastLoggedInUser.Username;
        CreateNoteCommand = new AsyncRelayCommand(CreateNewNoteAsync);
        RemoveNoteCommand = new AsyncRelayCommand<OrderNoteItemViewModel>(RemoveNoteAsync);
        BusManager.Subscribe<OrderNotesUpdatedMessage>(this, OnNotesUpdated);
    }

    public override OrderActionType PageActionType => OrderActionType.Notes;

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await base.LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);
        // The note manager returns ready-made item view models, which replace the list contents.
        List<OrderNoteItemViewModel> notes = await NoteManager.GetOrderNotesAsync(Param.OrderId);
        base.ItemsCollection.ReplaceWith(notes);
    }

    private async Task CreateNewNoteAsync()
    {
        List<LookUp> types = await NoteManager.GetOrderNotesTypeAsync(Param.OrderId);
        string[] items = types.Select((LookUp t) => t.Desc).ToArray();
        // Index 0 is preselected. The returned index maps straight into types because items keeps
        // the same order.
        OptionalResult<int> result = await RadioButtonDialog.ShowRadioButtonDialog(AppStrings.NoteType, AppStrings.OkButtonTitle, AppStrings.CancelButtonTitle, 0, true, items);
        // Cancelling leaves HasResult false and nothing happens.
        if (result.HasResult)
        {
            LookUp item = types[result.Result];
            NavigateTo(new ModifyNoteParam(item, Param.OrderId), NavigationRoutes.OrderNoteEdit);
        }
    }

    private async Task RemoveNoteAsync(OrderNoteItemViewModel item)
    {
        // On a historical order, only notes added today (UTC) by the current user can be removed;
        // for any other note it returns before the action sheet is shown.
        if (IsHistorical)
        {
            bool flag = item.Note.DateAdded?.Date == DateTime.UtcNow.Date;
            bool userCheck = item.Note.User?.Equals(CurrentUserName, StringComparison.InvariantCultureIgnoreCase) ?? false;
            if (!flag || !userCheck)
            {
                return;
            }
        }
        OptionalResult<OrderNoteActionType> actionTypeResult = await ActionSheetService.ShowOrderNoteActionSheetAsync();
        OrderNoteActionType actionType;
        // Only the Delete action is handled; any other or dismissed choice does nothing.
        if (actionTypeResult.TryGetValue(out actionType) && actionType == OrderNoteActionType.Delete)
        {
            if (await Dialog.WithDestructiveActionAsync(AppStrings.DeleteNote, AppStrings.DeleteNoteConfirmation, AppStrings.Delete, AppStrings.CancelButtonTitle) != DialogResult.Ok)
            {
                return;
            }
            await NoteManager.DeleteNoteAsync(item.OrderId, item.Note.Id);
            // The handler is called directly instead of publishing, so the reload and the toast
            // happen on this page without going through the bus.
            OnNotesUpdated(new OrderNotesUpdatedMessage(this, AppStrings.NoteDeleted));
        }
    }

    protected override async Task OnItemSelectedAsync(OrderNoteItemViewModel item)
    {
        await base.OnItemSelectedAsync(item);
        // The history flag and status are passed on so the edit page can apply the same-day,
        // same-user rule.
        ModifyNoteParam param = new ModifyNoteParam(item.Note, Param.OrderId, Param.IsHistorical, Status);
        NavigateTo(param, NavigationRoutes.OrderNoteEdit);
    }

    /// <summary>
    /// The toast appears only after the reload finishes.
    /// </summary>
    private async void OnNotesUpdated(OrderNotesUpdatedMessage message)
    {
        await base.LoadDataCommand.ExecuteAsync(null);
        Toast.ShowToast(message.UpdateMessage);
    }
}
