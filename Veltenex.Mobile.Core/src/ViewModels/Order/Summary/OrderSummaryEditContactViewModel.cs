/*
 * Loads a work order by the Guid page parameter and lets the user edit its main contact: names,
 * two phones with phone-type dropdowns, and email. LoadDataAsync fetches the order and the
 * phone-type lookup, takes a snapshot of the contact's values, and fills the editable properties
 * and dropdowns from it. Every real field change and every dropdown selection change re-queries
 * the save command, whose predicate HasUnsavedChanges compares live values with the snapshot and
 * also refreshes IsEmailInvalid. Saving builds a fresh OrderContact, upserts it and navigates
 * back. Leaving with changes or an invalid email asks for confirmation first.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Extensions;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Summary;

public class OrderSummaryEditContactViewModel : SMBasePageViewModel, IPageParameter<Guid>
{
    /// <summary>
    /// Public length limits for the text fields; nothing in this class enforces them, so they apply
    /// only where other code reads them.
    /// </summary>
    public const int MaxTextFieldLength = 30;
    public const int MaxPhoneTextFieldLength = 25;
    public const int MaxEmailTextFieldLength = 100;

    /// <summary>
    /// Stays null when the manager returns no order, in which case no field or dropdown is filled.
    /// </summary>
    private WorkOrder OrderSummary;
    /// <summary>
    /// Main contact of the order, or null; CreateOrderContact uses it to decide between a new
    /// contact with a fresh Id and keeping the existing identity fields.
    /// </summary>
    private OrderContact OrderContact;

    /// <summary>
    /// Dropdown indexes are positions in this list, because the dropdowns are filled from its Desc
    /// values in the same order.
    /// </summary>
    private List<PhoneType> PhoneTypes;

    private string firstName;
    private string lastName;
    private string phone1;
    private string phone2;
    private string email;

    /// <summary>
    /// Snapshot taken at load time that HasUnsavedChanges compares the live properties against; it
    /// holds no nulls.
    /// </summary>
    private string InitialFirstName;
    private string InitialLastName;
    private string InitialPhone1;
    private string InitialPhone2;
    private string InitialEmail;

    /// <summary>
    /// Positions in PhoneTypes of the contact's phone codes, or -1 when there is no contact.
    /// </summary>
    private int InitialPhoneType1SelectedIndex;
    private int InitialPhoneType2SelectedIndex;

    [Inject] public IWorkOrderManager WorkOrderManager { get; set; }
    [Inject] public ILookUpManager LookUpManager { get; set; }

    [Inject] public IDialog Dialog { get; set; }

    public IRelayCommand SaveCommand { get; }

    #region IPageParameter(s)
    public Guid Param { get; set; }
    #endregion

    #region View (Elements)
    public string Title => AppStrings.EditContact;
    public string SaveButtonTitle => AppStrings.SaveTitle;
    public string FirstNameTitle => AppStrings.FirstName;
    /// <summary>
    /// Each editable field setter goes through SetPropertyAndUpdatePayButton, so only a real value
    /// change re-queries whether Save can run.
    /// </summary>
    public string FirstName
    {
        get => firstName;
        set => SetPropertyAndUpdatePayButton(ref firstName, value);
    }

    public string LastNameTitle => AppStrings.LastName;
    public string LastName
    {
        get => lastName;
        set => SetPropertyAndUpdatePayButton(ref lastName, value);
    }

    public string PhoneTitle => AppStrings.Phone;
    public string Phone1
    {
        get => phone1;
        set => SetPropertyAndUpdatePayButton(ref phone1, value);
    }

    public string Phone2
    {
        get => phone2;
        set => SetPropertyAndUpdatePayButton(ref phone2, value);
    }

    public string EmailTitle => AppStrings.Email;
    public string Email
    {
        get => email;
        set => SetPropertyAndUpdatePayButton(ref email, value);
    }
    /// <summary>
    /// Only set as a side effect of HasUnsavedChanges, which also raises its change notification.
    /// </summary>
    public bool IsEmailInvalid { get; private set; }
    public string EmailValidationMessage => AppStrings.EmailValidationMessage;

    public string TypeTitle => AppStrings.Type;
    public DropdownItemsCollection Phone1TypeDropdown { get; }
    public DropdownItemsCollection Phone2TypeDropdown { get; }
    #endregion

    /// <summary>
    /// Selection changes in either dropdown re-query SaveCommand; its can-execute predicate
    /// HasUnsavedChanges also drives the email error state.
    /// </summary>
    public OrderSummaryEditContactViewModel()
    {
        Phone1TypeDropdown = new DropdownItemsCollection();
        Phone1TypeDropdown.CurrentSelectionChanged += UpdateSaveButtonState;

        Phone2TypeDropdown = new DropdownItemsCollection();
        Phone2TypeDropdown.CurrentSelectionChanged += UpdateSaveButtonState;

        SaveCommand = new AsyncRelayCommand(SaveChangesAsync, HasUnsavedChanges);
    }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // Runs LoadDataAsync through the base class's load command once base initialisation has
        // finished.
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        OrderSummary = await WorkOrderManager.GetWorkOrderAsync(Param);
        // Phone types must be loaded before AssignInitialValues, which searches them for the
        // contact's codes.
        PhoneTypes = await LookUpManager.GetPhoneTypesAsync();

        // Without a work order, the fields stay null and the dropdowns are left uninitialised.
        if (OrderSummary == null) return;

        OrderContact = OrderSummary.GetMainContact();

        AssignInitialValues();

        // Assigning through the setters raises change notifications; since the values equal the
        // snapshot, these fields count as unchanged.
        FirstName = InitialFirstName;
        LastName = InitialLastName;
        Phone1 = InitialPhone1;
        Phone2 = InitialPhone2;
        Email = InitialEmail;

        var phoneTypeValues = PhoneTypes.Select(p => p.Desc).ToArray();
        Phone1TypeDropdown.TryInitWithSelectedIndex(phoneTypeValues, InitialPhoneType1SelectedIndex);
        Phone2TypeDropdown.TryInitWithSelectedIndex(phoneTypeValues, InitialPhoneType2SelectedIndex);
    }

    /// <summary>
    /// Null contact values become empty strings; with no contact at all, every text is empty and
    /// both indexes are -1.
    /// </summary>
    private void AssignInitialValues()
    {
        if (OrderContact != null)
        {
            InitialFirstName = OrderContact.FstName ?? string.Empty;
            InitialLastName = OrderContact.LstName ?? string.Empty;
            InitialPhone1 = OrderContact.Phone1 ?? string.Empty;
            InitialPhone2 = OrderContact.Phone2 ?? string.Empty;
            InitialEmail = OrderContact.Email ?? string.Empty;

            // FindIndex yields -1 when no phone type's Code matches, so the dropdown starts with
            // nothing matched.
            InitialPhoneType1SelectedIndex = PhoneTypes.FindIndex(p => p.Code == OrderContact.Phone1code);
            InitialPhoneType2SelectedIndex = PhoneTypes.FindIndex(p => p.Code == OrderContact.Phone2code);
        }
        else
        {
            InitialFirstName = string.Empty;
            InitialLastName = string.Empty;
            InitialPhone1 = string.Empty;
            InitialPhone2 = string.Empty;
            InitialEmail = string.Empty;
            InitialPhoneType1SelectedIndex = -1;
            InitialPhoneType2SelectedIndex = -1;
        }
    }

    private async Task SaveChangesAsync()
    {
        // "Ann" and "Lee" give "Ann Lee"; an empty last name leaves a trailing space, as in "Ann
        // ".
        var fullName = FirstName + " " + LastName;
        var orderContact = CreateOrderContact(fullName);

        await WorkOrderManager.UpsertOrderContactAsync(Param, orderContact);

        // Calls base.GoBack rather than the override, so no unsaved-changes prompt appears after a
        // successful save.
        base.GoBack();
    }

    private OrderContact CreateOrderContact(string fullName)
    {
        // The selected dropdown entry is matched back to its PhoneType by Desc; ?.Code gives null
        // when no PhoneType is returned.
        var phoneCode1 = Phone1TypeDropdown.TryGetOriginalObject(PhoneTypes, type => type.Desc)?.Code;
        var phoneCode2 = Phone2TypeDropdown.TryGetOriginalObject(PhoneTypes, type => type.Desc)?.Code;

        OrderContact contact;
        // A new contact gets a fresh Id, the order's number, null ConIdStr and notify fields, and
        // Fromord "Y"; an existing one keeps those identity fields and only the edited values are
        // replaced.
        if (OrderContact == null)
        {
            contact = new OrderContact
            {
                Id = Guid.NewGuid(),
                OrderNo = OrderSummary.OrderNo,
                FstName = FirstName,
                LstName = LastName,
                Phone1code = phoneCode1,
                Phone1 = Phone1,
                Phone2code = phoneCode2,
                Phone2 = Phone2,
                Email = Email,
                ConIdStr = null,
                FullName = fullName,
                Notifyop1 = null,
                Notifyop2 = null,
                Fromord = "Y"
            };
        }
        else
        {
            contact = new OrderContact
            {
                Id = OrderContact.Id,
                OrderNo = OrderContact.OrderNo,
                FstName = FirstName,
                LstName = LastName,
                Phone1code = phoneCode1,
                Phone1 = Phone1,
                Phone2code = phoneCode2,
                Phone2 = Phone2,
                Email = Email,
                ConIdStr = OrderContact.ConIdStr,
                FullName = fullName,
                Notifyop1 = OrderContact.Notifyop1,
                Notifyop2 = OrderContact.Notifyop2,
                Fromord = OrderContact.Fromord
            };
        }
        return contact;
    }

    private void UpdateSaveButtonState()
    {
        SaveCommand.NotifyCanExecuteChanged();
    }

    private bool HasUnsavedChanges()
    {
        if (!string.IsNullOrEmpty(Email) && !Email.Equals(InitialEmail, StringComparison.InvariantCultureIgnoreCase))
            IsEmailInvalid = !Email.IsValidEmail(false);
        else
            IsEmailInvalid = false;

        OnPropertyChanged(nameof(IsEmailInvalid));

        // An invalid email disables Save even when other fields have changed.
        if (IsEmailInvalid) return false;

        return InitialFirstName != FirstName ||
               InitialLastName != LastName ||
               InitialPhone1 != Phone1 ||
               InitialPhone2 != Phone2 ||
               InitialEmail != Email ||
               InitialPhoneType1SelectedIndex != Phone1TypeDropdown.CurrentSelection ||
               InitialPhoneType2SelectedIndex != Phone2TypeDropdown.CurrentSelection;
    }

    protected override void GoBack()
    {
        // HasUnsavedChanges returns false while the email is invalid, so IsEmailInvalid is checked
        // separately to still ask before leaving.
        if (HasUnsavedChanges() || IsEmailInvalid)
        {
            // The leave action navigates back through the base class, and the cancel action does
            // nothing.
            Dialog.WithDestructiveAction(AppStrings.UnsavedChanges, AppStrings.LeaveMessage, () =>
            {
                base.GoBack();

                return Task.CompletedTask;
            }, () => { return Task.CompletedTask; }, Mobile.Core.Resources.AppStrings.Leave, Mobile.Core.Resources.AppStrings.CancelButtonTitle);
        }
        else
        {
            base.GoBack();
        }
    }

    /// <summary>
    /// Re-queries the save command only when SetProperty reports that the value actually changed.
    /// </summary>
    private void SetPropertyAndUpdatePayButton<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
    {
        if (SetProperty(ref field, newValue, propertyName)) UpdateSaveButtonState();
    }
}
