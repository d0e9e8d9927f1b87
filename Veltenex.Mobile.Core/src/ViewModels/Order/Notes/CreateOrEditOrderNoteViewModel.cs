/*
 * Runs the page that either creates a note for an order or edits an existing one, as chosen by the
 * ModifyNoteParam it receives. Initialization copies the mode flags from Param and then loads
 * data. Loading fetches the note types, fills the type dropdown, and prefills the date, text and
 * print flag from either the chosen type or the stored note. Changes to the text, the print flag
 * or the dropdown all re-evaluate SaveCommand, which compares the fields with the stored note.
 * Save and delete call the note manager, publish an OrderNotesUpdatedMessage with the toast text,
 * and go back without the unsaved-changes prompt.
 */
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Extensions;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Mvvm.Common.ViewModels;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Note;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Notes;

public class CreateOrEditOrderNoteViewModel : SMBasePageViewModel, IPageParameter<ModifyNoteParam>
{
    /// <summary>
    /// True when editing an existing note. It is set from Param in InitializeAsync and is false in
    /// create mode and before initialization.
    /// </summary>
    private bool IsInEditingMode;
    private string text;
    private bool printNoteInOrder;
    private string date;

    [Inject]
    public IWorkOrderManager WorkOrderManager { get; set; }

    [Inject]
    public INoteManager NoteManager { get; set; }

    [Inject]
    public IDialog Dialog { get; set; }

    [Inject]
    public IUserManager UserManager { get; set; }

    public IAsyncRelayCommand DeleteCommand { get; }

    public IAsyncRelayCommand SaveCommand { get; }

    public ModifyNoteParam Param { get; set; }

    /// <summary>
    /// Username of the last logged-in user, captured in the constructor and compared
    /// case-insensitively with the note's User in the historical checks.
    /// </summary>
    private string CurrentUserName { get; }

    public string Title => AppStrings.Notes;

    public string SaveTitle => AppStrings.SaveTitle;

    public string NotePlaceholderText => IsHistorical ? string.Empty : AppStrings.NewNotePlaceholderText;

    /// <summary>
    /// In create mode, and for any note that is not historical, deletion is allowed. A historical
    /// note can be deleted only if it was added on today's UTC date by the current user; a null
    /// DateAdded or User makes the check false.
    /// </summary>
    public bool CanDeleteNote
    {
        get
        {
            if (IsInEditingMode && !IsHistorical)
            {
                return true;
            }
            if (IsHistorical)
            {
                bool flag = Param.Entity.DateAdded?.Date == DateTime.UtcNow.Date;
                bool userCheck = Param.Entity.User?.Equals(CurrentUserName, StringComparison.InvariantCultureIgnoreCase) ?? false;
                return flag && userCheck;
            }
            return true;
        }
    }

    /// <summary>
    /// Create mode and non-historical notes are editable. A historical note in edit mode is
    /// editable only if it was added today (UTC) by the current user, so a note from yesterday or
    /// by someone else gives false.
    /// </summary>
    public bool CanEditNote
    {
        get
        {
            if (!IsInEditingMode)
            {
                return true;
            }
            if (!IsHistorical)
            {
                return true;
            }
            bool flag = Param.Entity.DateAdded?.Date == DateTime.UtcNow.Date;
            bool userCheck = Param.Entity.User?.Equals(CurrentUserName, StringComparison.InvariantCultureIgnoreCase) ?? false;
            return flag && userCheck;
        }
    }

    public string Status { get; private set; }

    /// <summary>
    /// Note types for the order; dropdown indexes map one-to-one onto this list, so the list and
    /// the dropdown items must be replaced together.
    /// </summary>
    private List<LookUp> NoteTypes = new List<LookUp>();

    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            // The save button is re-evaluated only when SetProperty reports a real change.
            if (SetProperty(ref text, value, "Text"))
            {
                UpdateSaveButtonState();
            }
        }
    }

    public bool PrintNoteInOrder
    {
        get
        {
            return printNoteInOrder;
        }
        set
        {
            if (SetProperty(ref printNoteInOrder, value, "PrintNoteInOrder"))
            {
                UpdateSaveButtonState();
            }
        }
    }

    private string PrintNoteOnOrderTitle => AppStrings.PrintNoteOnOrderTitle;

    private string PrintNoteOnQuoteTitle => AppStrings.PrintNoteOnQuoteTitle;

    public string PrintNoteTitle { get; private set; } = string.Empty;

    public bool IsHistorical { get; private set; }

    public string Date
    {
        get
        {
            return date;
        }
        private set
        {
            SetProperty(ref date, value, "Date");
        }
    }

    public DropdownItemsCollection StatusDropdown { get; }

    public CreateOrEditOrderNoteViewModel()
    {
        // Relies on UserManager already being injected when this body runs, since it is
        // dereferenced here.
        LastLoggedInUser lastLoggedInUser = UserManager.GetLastLoggedInUser();
        CurrentUserName = lastLoggedInUser.Username;
        // Save can run only while CheckIfHasUnsavedChanges returns true, and in create mode that
        // is always the case.
        SaveCommand = new AsyncRelayCommand(SaveNoteAsync, CheckIfHasUnsavedChanges);
        DeleteCommand = new AsyncRelayCommand(DeleteNoteAsync);
        StatusDropdown = new DropdownItemsCollection();
        // This handler is removed again in Dispose.
        StatusDropdown.CurrentSelectionChanged += UpdateSaveButtonState;
    }

    private void UpdateSaveButtonState()
    {
        SaveCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// In create mode any state counts as unsaved. In edit mode the text, print flag and type are
    /// compared with the stored note. With no dropdown selection (-1) the first type is used, and
    /// with no types at all a null code is compared against the note's Type.
    /// </summary>
    private bool CheckIfHasUnsavedChanges()
    {
        if (!IsInEditingMode)
        {
            return true;
        }
        Note entity = Param.Entity;
        LookUp selectedCategory = NoteTypes.FirstOrDefault();
        if (StatusDropdown.CurrentSelection != -1)
        {
            selectedCategory = NoteTypes[StatusDropdown.CurrentSelection];
        }
        if (!(Text != entity.Notes) && PrintNoteInOrder == entity.IsPrintNoteOnOrder())
        {
            return selectedCategory?.Code != entity.Type;
        }
        return true;
    }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        if (Param != null)
        {
            // The mode flags are set before loading because the property setters called during
            // prefill run this page's change check, which reads them.
            IsInEditingMode = !Param.IsCreateMode;
            IsHistorical = Param.IsHistorical;
            Status = Param.Status;
            OnPropertyChanged("Status");
            OnPropertyChanged("IsHistorical");
            await base.LoadDataCommand.ExecuteAsync(null);
        }
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);
        // The list is replaced before the dropdown items, so dropdown indexes stay aligned with
        // it.
        NoteTypes = await NoteManager.GetOrderNotesTypeAsync(Param.OrderId);
        string[] noteTypesAsString = NoteTypes.Select((LookUp t) => t.Desc).ToArray();
        (await NoteManager.GetOrderNotesTypeAsync(Param.OrderId)).ToArray();
        // The order is fetched only to choose between the quote and the order wording for the
        // print option.
        WorkOrder order = await WorkOrderManager.GetWorkOrderAsync(Param.OrderId);
        PrintNoteTitle = (order.IsQuote ? PrintNoteOnQuoteTitle : PrintNoteOnOrderTitle);
        OnPropertyChanged("PrintNoteTitle");
        StatusDropdown.ReplaceWith(noteTypesAsString);
        // The dropdown items are in place before PrefillFields selects a type by its index.
        PrefillFields(noteTypesAsString);
        OnPropertyChanged("LoadDataAsync");
    }

    /// <summary>
    /// Asks for confirmation whenever CheckIfHasUnsavedChanges is true, which in create mode is
    /// every time; base.GoBack runs only when the user chooses Leave.
    /// </summary>
    protected override void GoBack()
    {
        if (CheckIfHasUnsavedChanges())
        {
            Dialog.WithDestructiveAction(AppStrings.UnsavedChanges, AppStrings.LeaveMessage, () =>
            {
                base.GoBack();
                return Task.CompletedTask;
            }, () => Task.CompletedTask, AppStrings.Leave, AppStrings.CancelButtonTitle);
        }
        else
        {
            base.GoBack();
        }
    }

    protected override void Dispose(bool isDisposing)
    {
        base.Dispose(isDisposing);
        if (isDisposing)
        {
            StatusDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;
        }
    }

    private void PrefillFields(string[] statusOptions)
    {
        if (Param.IsCreateMode)
        {
            // FindIndex gives -1 when the chosen code is not in the list, and that index is passed
            // to TryInitWithSelectedIndex as it is.
            int index = NoteTypes.FindIndex((LookUp a) => a.Code == Param.SelectedType.Code);
            // Create mode shows the current local time formatted with Constants.DateFormat.
            Date = DateTime.Now.ToString(Constants.DateFormat);
            Text = string.Empty;
            PrintNoteInOrder = false;
            StatusDropdown.TryInitWithSelectedIndex(statusOptions, index);
        }
        else
        {
            int index2 = NoteTypes.FindIndex((LookUp a) => a.Code == Param.Entity.Type);
            Note note = Param.Entity;
            Date = note.GetDateAsString();
            Text = note.Notes;
            StatusDropdown.TryInitWithSelectedIndex(statusOptions, index2);
            PrintNoteInOrder = note.IsPrintNoteOnOrder();
        }
        // Save is re-evaluated once all fields are set.
        UpdateSaveButtonState();
    }

    /// <summary>
    /// In create mode there is no stored note to delete, so delete behaves like back, including the
    /// unsaved-changes prompt.
    /// </summary>
    private async Task DeleteNoteAsync()
    {
        if (IsInEditingMode)
        {
            Dialog.WithDestructiveAction(AppStrings.DeleteNote, AppStrings.DeleteNoteConfirmation, ProcessNoteDeleteResult, () => Task.CompletedTask, AppStrings.Delete, AppStrings.CancelButtonTitle);
        }
        else
        {
            GoBack();
        }
    }

    /// <summary>
    /// Runs only after the user confirms. OrderNotesViewModel reloads its list when it receives the
    /// published message, and base.GoBack skips this page's unsaved-changes prompt.
    /// </summary>
    private async Task ProcessNoteDeleteResult()
    {
        await NoteManager.DeleteNoteAsync(Param.OrderId, Param.Entity.Id);
        BusManager.Publish(new OrderNotesUpdatedMessage(this, AppStrings.NoteDeleted));
        base.GoBack();
    }

    private async Task SaveNoteAsync()
    {
        string toastMessage;
        // The dropdown index maps directly into NoteTypes. With no selection (-1) the first type is used.
        LookUp selectedCategory = NoteTypes.FirstOrDefault();
        if (StatusDropdown.CurrentSelection != -1)
        {
            selectedCategory = NoteTypes[StatusDropdown.CurrentSelection];
        }
        // The print flag is sent to the note manager as Y or N.
        string printSetting = (PrintNoteInOrder ? "Y" : "N");
        if (IsInEditingMode)
        {
            await NoteManager.UpdateExistingNoteAsync(Param.OrderId, Param.Entity.Id, selectedCategory, Text, printSetting);
            toastMessage = AppStrings.NoteUpdated;
        }
        else
        {
            await NoteManager.CreateOrderNoteAsync(Param.OrderId, selectedCategory, Text, printSetting);
            toastMessage = AppStrings.NoteAdded;
        }
        BusManager.Publish(new OrderNotesUpdatedMessage(this, toastMessage));
        // base.GoBack bypasses the override, so no unsaved-changes prompt appears after saving.
        base.GoBack();
    }
}
