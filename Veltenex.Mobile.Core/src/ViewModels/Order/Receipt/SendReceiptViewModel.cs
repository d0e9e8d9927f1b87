/*
 * Lets the user choose which emails receive an order receipt. Initialization loads the work order
 * named by the Guid parameter and lists its non-blank contact emails, all unchecked. The user can
 * add an extra address, which is validated, checked for duplicates and inserted checked at the
 * top. Selection changes come back through ISelectionChangedListener to enable the send command.
 * Sending passes the checked emails to the proxy, closes the page and shows a toast.
 */
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Receipt;

public class SendReceiptViewModel : SMBaseFeedViewModel<ReceiptReceiverItemViewModel>, IPageParameter<Guid>, ISelectionChangedListener
{
    private string additionalEmail;

    [Inject]
    public IWorkOrderManager WorkOrderManager { get; set; }

    [Inject]
    public IToast Toast { get; set; }

    [Inject]
    public WorkOrderProxy WorkOrderProxy { get; set; }

    public SendReceiptViewModel()
    {
        AddToListCommand = new RelayCommand(AddAdditionalEmailToList, CanUseAdditionalEmail);
        SendReceiptCommand = new AsyncRelayCommand(SendReceipt, CanSendReceipt);
    }

    public Guid Param { get; set; }

    public string Title => AppStrings.EmailSummary;

    public string AdditionalEmailTitle => AppStrings.AdditionalEmail;

    public string AdditionalEmailPlaceholder => AppStrings.Optional;

    public string AdditionalEmail
    {
        get => additionalEmail;
        set
        {
            // Typing clears any earlier validation message and enables or disables Add depending
            // on whether the text is blank.
            if (SetProperty(ref additionalEmail, value))
            {
                ShowValidationError(false);
                AddToListCommand.NotifyCanExecuteChanged();
            }
        }
    }

    public bool HasValidationError { get; private set; }

    public string ValidationErrorMessage { get; private set; }

    public string AddToListButtonTitle => AppStrings.AddToList;

    public string AddToListHintMessage => AppStrings.ReceiptHintMessage;

    public IRelayCommand AddToListCommand { get; }

    public IAsyncRelayCommand SendReceiptCommand { get; }

    public string SendReceiptButtonTitle => AppStrings.Send;

    public string EmptyViewTitle => AppStrings.SendReceiptEmptyViewTitle;

    public async override Task InitializeAsync()
    {
        await base.InitializeAsync();
        var workOrder = await WorkOrderManager.GetWorkOrderAsync(Param);

        var emails = workOrder.OrderContacts
            .Select(el => el.Email)
            .Where(el => !string.IsNullOrWhiteSpace(el));

        ItemsCollection.ReplaceWith(emails.Select(el => new ReceiptReceiverItemViewModel(el, this)));
    }

    private bool CanUseAdditionalEmail() => !string.IsNullOrWhiteSpace(additionalEmail);

    private void AddAdditionalEmailToList()
    {
        // Format validation runs only when Add is pressed; CanUseAdditionalEmail only blocks blank
        // text.
        if (!AdditionalEmail.IsValidEmail())
        {
            ShowValidationError(true, AppStrings.EmailValidationMessage);
            return;
        }

        // The duplicate check ignores case, so an address that differs only in letter case counts
        // as a duplicate.
        if (ItemsCollection.Any(el => el.Email.Equals(AdditionalEmail, StringComparison.InvariantCultureIgnoreCase)))
        {
            ShowValidationError(true, AppStrings.EmailDuplicateValidationMessage);
            return;
        }

        // The new item starts checked, so it is sent unless the user unticks it; its constructor
        // already notifies this listener.
        ItemsCollection.Insert(0, new ReceiptReceiverItemViewModel(AdditionalEmail, this, true));

        // Clearing the field also runs the AdditionalEmail setter, which clears errors and
        // disables Add.
        AdditionalEmail = string.Empty;
        ShowValidationError(false);
        SendReceiptCommand.NotifyCanExecuteChanged();
    }

    private void ShowValidationError(bool isError, string message = null)
    {
        HasValidationError = isError;
        ValidationErrorMessage = message;

        OnPropertyChanged(nameof(HasValidationError));
        OnPropertyChanged(nameof(ValidationErrorMessage));
    }

    public void OnSelectionChanged()
    {
        SendReceiptCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Send is enabled only while at least one listed email is checked, so an empty list disables
    /// it.
    /// </summary>
    private bool CanSendReceipt() => ItemsCollection.Any(el => el.IsChecked);

    private async Task SendReceipt()
    {
        var emails = ItemsCollection
            .Where(el => el.IsChecked)
            .Select(el => el.Email)
            .ToArray();

        await WorkOrderProxy.SendReceipt(Param, emails);

        // The page closes only after the proxy call completes; if that call throws, the page stays
        // open and no toast is shown.
        GoBack();

        Toast.ShowToast(AppStrings.ReceiptSent, CoreToastLength.Short, CoreToastTheme.InAppText);
    }
}
