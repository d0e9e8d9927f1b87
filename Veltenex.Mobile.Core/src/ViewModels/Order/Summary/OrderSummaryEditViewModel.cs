/*
 * Loads a work order by the Guid page parameter and edits its address, state and work type. The
 * state dropdown is filled from the manager's state list, and the work-type dropdown from the
 * lookup manager. There is no separate snapshot: HasUnsavedChanges compares the live values
 * directly against the loaded work order. Each field setter and dropdown selection change
 * re-queries SaveCommand. Saving requires a selected work type, sends every field to the manager
 * and navigates back, and leaving with changes asks for confirmation.
 */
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
using WorkType = Veltenex.Mobile.Core.Entities.WorkType;

namespace Veltenex.Mobile.Core.ViewModels.Order.Summary;

public class OrderSummaryEditViewModel : SMBasePageViewModel, IPageParameter<Guid>
{
    /// <summary>
    /// Public length limits; this class does not enforce them itself.
    /// </summary>
    public const int MaxTextFieldLength = 30;
    public const int MaxZipTextFieldLength = 12;

    /// <summary>
    /// Baseline for change detection; this class never modifies it, so its address and WorkTypeId
    /// stay the values as loaded.
    /// </summary>
    private WorkOrder CurrentWorkOder;

    private string address1;
    private string address2;
    private string city;
    private string zip;

    [Inject] public WorkOrderManager WorkOrderManager { get; set; }
    [Inject] public IDialog Dialog { get; set; }
    [Inject] public ILookUpManager LookUpManager { get; set; }

    public IAsyncRelayCommand SaveCommand { get; }

    #region IPageParameter(s)
    public Guid Param { get; set; }
    #endregion

    #region View (Elements)
    public string Title => AppStrings.EditSummary;
    public string SaveButtonTitle => AppStrings.SaveTitle;
    public string Address1Title => AppStrings.Address1;
    public string StateTitle => AppStrings.State;
    public DropdownItemsCollection StateDropdown { get; }
    public string WorkTypeTitle => AppStrings.WorkType;
    public DropdownItemsCollection WorkTypeDropdown { get; }
    #endregion

    /// <summary>
    /// Matches strings made only of digits and hyphens, including the empty string; nothing in this
    /// class applies it.
    /// </summary>
    public readonly string ZipCodePattern = "^[0-9\\-]*$";

    /// <summary>
    /// Dropdown indexes are positions in this list, because the work-type dropdown is built from
    /// its Desc values in the same order.
    /// </summary>
    private List<WorkType> WorkTypes = new List<WorkType>();

    /// <summary>
    /// Selection changes in either dropdown re-query whether Save can run, just as the address
    /// setters do.
    /// </summary>
    public OrderSummaryEditViewModel()
    {
        WorkTypeDropdown = new DropdownItemsCollection();
        WorkTypeDropdown.CurrentSelectionChanged += UpdateSaveButtonState;

        StateDropdown = new DropdownItemsCollection();
        StateDropdown.CurrentSelectionChanged += UpdateSaveButtonState;

        SaveCommand = new AsyncRelayCommand(SaveChangesAsync, HasUnsavedChanges);
    }

    public string Address1
    {
        get => address1;
        set
        {
            if (SetProperty(ref address1, value)) UpdateSaveButtonState();
        }
    }

    public string Address2Title => AppStrings.Address2;

    public string Address2
    {
        get => address2;
        set
        {
            if (SetProperty(ref address2, value)) UpdateSaveButtonState();
        }
    }

    public string CityTitle => AppStrings.City;

    public string City
    {
        get => city;
        set
        {
            if (SetProperty(ref city, value)) UpdateSaveButtonState();
        }
    }

    public string ZipTitle => AppStrings.Zip;

    public string Zip
    {
        get => zip;
        set
        {
            if (SetProperty(ref zip, value)) UpdateSaveButtonState();
        }
    }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        // Param must be the work order's Guid.
        CurrentWorkOder = await WorkOrderManager.GetWorkOrderAsync(Param);

        Address1 = CurrentWorkOder.Address.Address1;
        Address2 = CurrentWorkOder.Address.Address2;
        City = CurrentWorkOder.Address.City;
        Zip = CurrentWorkOder.Address.Zip;

        var states = WorkOrderManager.GetStates();

        WorkTypes = await LookUpManager.GetWorkTypesAsync();
        var workTypeValues = WorkTypes.Select(p => p.Desc).ToArray();
        // This is -1 when the order's WorkTypeId matches no lookup Code.
        int workTypeIndex = WorkTypes.FindIndex(p => p.Code == CurrentWorkOder.WorkTypeId);

        // The state is selected by its value and the work type by its index.
        StateDropdown.TryInitWithSelectedValue(states, CurrentWorkOder.Address.State);
        WorkTypeDropdown.TryInitWithSelectedIndex(workTypeValues, workTypeIndex);

        OnPropertyChanged(nameof(LoadDataAsync));
    }

    private async Task SaveChangesAsync()
    {
        // Saving needs a WorkTypes entry, so it does nothing while no work type is selected.
        if (WorkTypeDropdown.CurrentSelection == -1)
            return;

        // The selected state option text and the whole WorkType object are passed along with the
        // edited address fields.
        await WorkOrderManager.UpdateWorkOrderSummaryAsync(Param, Address1, Address2, City, StateDropdown.SelectedOption, Zip, WorkTypes[WorkTypeDropdown.CurrentSelection]);

        // Uses base.GoBack so the unsaved-changes prompt is skipped after saving.
        base.GoBack();
    }

    private void UpdateSaveButtonState()
    {
        SaveCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Returns false until an order is loaded. With no work type selected, the current id is taken
    /// as an empty string, so an order whose WorkTypeId is "" still counts as unchanged.
    /// </summary>
    private bool HasUnsavedChanges()
    {
        var hasUnsavedChanges = false;

        if (CurrentWorkOder != null)
        {
            var currentWorkTypeId = string.Empty;
            if (WorkTypeDropdown.CurrentSelection != -1)
                currentWorkTypeId = WorkTypes[WorkTypeDropdown.CurrentSelection].Code;

            hasUnsavedChanges = CurrentWorkOder.Address.Address1 != Address1 ||
                                CurrentWorkOder.Address.Address2 != Address2 ||
                                CurrentWorkOder.Address.City != City ||
                                CurrentWorkOder.Address.Zip != Zip ||
                                CurrentWorkOder.Address.State != StateDropdown.SelectedOption ||
                                CurrentWorkOder.WorkTypeId != currentWorkTypeId;
        }

        return hasUnsavedChanges;
    }

    protected override void GoBack()
    {
        // Uses the same predicate that enables Save, so the prompt appears exactly when Save is
        // enabled.
        if (HasUnsavedChanges())
        {
            // Ask for confirmation before leaving and discarding changes
            Dialog.WithDestructiveAction(
                AppStrings.UnsavedChanges,
                AppStrings.LeaveMessage,
                () =>
                {
                    // Discard changes and navigate back
                    base.GoBack();

                    return Task.CompletedTask;
                },
                () => { return Task.CompletedTask; }, Mobile.Core.Resources.AppStrings.Leave, Mobile.Core.Resources.AppStrings.CancelButtonTitle);
        }
        else
        {
            // No unsaved changes, directly navigate back
            base.GoBack();
        }
    }
}
