/*
 * Drives a form that creates a new system for an order or edits an existing one, with the mode and
 * data taken from a CreateOrEditSystemParam. InitializeAsync sets button visibility from the mode,
 * labels the add button for a quote or an order, then runs LoadDataCommand, which fills the type
 * and manufacturer dropdowns and, in edit mode, preselects them and copies the entity's text
 * fields. Every field or dropdown change re-queries CheckIfHasUnsavedChanges, which backs both the
 * save command and the GoBack prompt. Saving or adding builds a System from the form, persists it,
 * leaves the page and publishes RefreshSystemsMessage.
 */
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Systems;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using TinyIoC;
using Mobile.Core.Mvvm.Common.Extensions;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;

namespace Veltenex.Mobile.Core.ViewModels.Order.Systems;

public class CreateOrEditOrderSystemViewModel : SMBasePageViewModel, IPageParameter<CreateOrEditSystemParam>
{
    private string? description;
    private string? model;
    private string? serial;
    private string? location;
    /// <summary>
    /// Stays false until InitializeAsync runs with a non-null Param in edit mode; while it is
    /// false, CheckIfHasUnsavedChanges reports changes unconditionally.
    /// </summary>
    private bool IsInEditingMode;

    public const int MaxDescFieldLength = 30;
    public const int MaxTextFieldLength = 32;
    public const int MaxLocationFieldLength = 50;

    [Inject] public IWorkOrderManager WorkOrderManager { get; set; } = null!;
    [Inject] public ISystemsManager SystemsManager { get; set; } = null!;
    
    [Inject] public IDialog Dialog { get; set; } = null!;
    [Inject] public IToast Toast { get; set; } = null!;

    /// <summary>
    /// Full entity lists are kept next to the dropdowns' display strings so that an index or a
    /// selected text can be mapped back to its entity; both lists gain a trailing Other entry in
    /// LoadDataAsync.
    /// </summary>
    private List<EqType> SystemTypes = new();
    private List<SystemManufacturer> Manufacturers = new();

    public CreateOrEditOrderSystemViewModel()
    {
        // Save is enabled only while CheckIfHasUnsavedChanges holds; adding has no can-execute
        // check.
        SaveEditedSystemCommand = new AsyncRelayCommand(SaveEditedSystemAsync, CheckIfHasUnsavedChanges);
        AddNewSystemCommand = new AsyncRelayCommand(AddNewSystemAsync);
        
        ManufacturerDropdown = new DropdownItemsCollection();
        // Dropdown selection changes re-run the save command's can-execute check, just as the text
        // property setters do.
        ManufacturerDropdown.CurrentSelectionChanged += UpdateSaveButtonState;
        TypesDropdown = new DropdownItemsCollection();
        TypesDropdown.CurrentSelectionChanged += UpdateSaveButtonState;
    }
    
    #region Properties
    
    public IAsyncRelayCommand SaveEditedSystemCommand { get; }
    public IAsyncRelayCommand AddNewSystemCommand { get; }

    public CreateOrEditSystemParam? Param { get; set; }
    
    /// <summary>
    /// Falls back to the edit title when Param is null.
    /// </summary>
    public string Title => !(Param?.IsCreateMode ?? false) ? AppStrings.EditSystem : AppStrings.AddSystem;
    
    public string SaveTitle => AppStrings.SaveTitle;
    
    public bool IsSaveButtonVisible { get; private set; }
    
    public bool IsAddToOrderButtonVisible { get; private set; }
    
    public string AddToOrderButtonTitle { get; private set; } = null!;

    public string SystemNumberTitle => AppStrings.SystemNumber;
    
    public string? SystemNumber { get; private set; }

    public string DescriptionTitle => AppStrings.Description;
    
    /// <summary>
    /// SetProperty returns true only when the value really changes, so the save state is refreshed
    /// on real edits only; the three text properties below follow the same pattern.
    /// </summary>
    public string Description
    {
        get => description!;
        set
        {
            if (SetProperty(ref description, value))
            {
                UpdateSaveButtonState();
            }
        }
    }
    
    public string ModelTitle => AppStrings.ModelNumber;
    
    public string ModelNumber
    {
        get => model!;
        set 
        {
            if (SetProperty(ref model, value))
            {
                UpdateSaveButtonState();
            }
        }
    }

    public string SerialNumberTitle => AppStrings.SerialNumberPrefix;
    
    public string SerialNumber
    {
        get => serial!;
        set
        {
            if (SetProperty(ref serial, value))
            {
                UpdateSaveButtonState();
            }
        }
    }

    public string LocationTitle => AppStrings.Location;
    
    public string Location
    {
        get => location!;
        set
        {
            if (SetProperty(ref location, value))
            {
                UpdateSaveButtonState();
            }
        }
    }

    public string ManufacturerTitle => AppStrings.Manufacturer;

    public DropdownItemsCollection ManufacturerDropdown { get; }
    
    public string TypeTitle => AppStrings.Type;
    
    public DropdownItemsCollection TypesDropdown { get; }

    #endregion

    #region Override
    
    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        
        // Without a parameter nothing is loaded and both buttons stay hidden.
        if (Param is null) return;
        
        IsInEditingMode = Param?.IsCreateMode == false;
        IsSaveButtonVisible = IsInEditingMode;
        OnPropertyChanged(nameof(IsSaveButtonVisible));
        IsAddToOrderButtonVisible = !IsInEditingMode;
        OnPropertyChanged(nameof(IsAddToOrderButtonVisible));
        
        // The order is fetched only to word the add button, filling AddToPattern with the Quote or
        // the Order string.
        var workOrder = await WorkOrderManager.GetWorkOrderAsync(Param!.OrderId);
        AddToOrderButtonTitle = string.Format(AppStrings.AddToPattern, 
            workOrder.IsQuote ? AppStrings.Quote : AppStrings.Order);
        OnPropertyChanged(nameof(AddToOrderButtonTitle));
        
        // Loading runs after IsInEditingMode is set, so the field assignments it makes in edit
        // mode are checked against the entity in the right mode.
        await LoadDataCommand.ExecuteAsync();
    }

    private void UpdateSaveButtonState() => SaveEditedSystemCommand.NotifyCanExecuteChanged();

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);
        
        SystemTypes = (await SystemsManager.GetSystemTypesAsync()).ToList();
        // The added Other entry uses Guid.Empty and the Other string for both code and
        // description, so entity fields that are null or empty, which GetEntityDropdownFallback
        // maps to Other, still find a match.
        SystemTypes.Add(new EqType 
        {
            Id = Guid.Empty, 
            Type = AppStrings.Other, 
            Desc = AppStrings.Other
        });
        
        Manufacturers = (await SystemsManager.GetSystemManufacturersAsync()).ToList();
        Manufacturers.Add(new SystemManufacturer 
        {
            Id = Guid.Empty, 
            Code = AppStrings.Other,
            Desc = AppStrings.Other
        });

        // The dropdowns show descriptions in the same order as the entity lists, so list indexes
        // and dropdown indexes line up.
        string[] types = SystemTypes.Select(t => t.Desc).ToArray()!;
        string[] manufacturers = Manufacturers.Select(t => t.Desc).ToArray()!;
        
        if (Param!.IsCreateMode)
        {
            TypesDropdown.ReplaceWith(types);
            TypesDropdown.ResetSelection();
            
            ManufacturerDropdown.ReplaceWith(manufacturers);
            ManufacturerDropdown.ResetSelection();
        }
        else
        {
            // The type is matched on its Type code, while the dropdown shows Desc; for example an
            // entity with an empty Type selects the appended Other entry. FindIndex yields -1 when
            // nothing matches, and that value is passed to TryInitWithSelectedIndex as is.
            var selectedType = GetEntityDropdownFallback(Param.Entity!.Type);
            var selectedTypeIndex = SystemTypes.FindIndex(eqType => eqType.Type == selectedType);
            TypesDropdown.TryInitWithSelectedIndex(types, selectedTypeIndex);

            // Manufacturers are matched on Desc, because GetResultSystem stores the selected
            // description text in Manufact.
            var selectedMan = GetEntityDropdownFallback(Param.Entity.Manufact);
            var selectedManIndex = Manufacturers.FindIndex(manufacturer => manufacturer.Desc == selectedMan);
            ManufacturerDropdown.TryInitWithSelectedIndex(manufacturers, selectedManIndex);
            
            var currentSystem = Param.Entity;
            // Each assignment goes through its setter and so refreshes the save command state.
            Description = currentSystem.Desc;
            ModelNumber = currentSystem.ModelNo;
            SerialNumber = currentSystem.SerialNo;
            Location = currentSystem.Location;
        }
        
        // In edit mode SystemNo is shown when it is non-empty, otherwise the entity Id; in create
        // mode the NewSystemId made by the parameter constructor is shown.
        SystemNumber = !Param.IsCreateMode ?
            !string.IsNullOrEmpty(Param.Entity!.SystemNo) ? Param.Entity!.SystemNo : Param.Entity!.Id.ToString() :
            Param.NewSystemId.ToString();
        
        OnPropertyChanged(nameof(SystemNumber));
    }

    protected override void GoBack()
    {
        // In create mode this check is always true, so leaving always asks for confirmation there.
        if (CheckIfHasUnsavedChanges())
        {
            Dialog.WithDestructiveAction(AppStrings.UnsavedChanges, AppStrings.LeaveMessage, () =>
            {
                // A confirmed leave calls the base GoBack directly, skipping this override's
                // check; the cancel callback does nothing.
                base.GoBack();
                return Task.CompletedTask;
            }, () => Task.CompletedTask, AppStrings.Leave, AppStrings.CancelButtonTitle);
        }
        else
        {
            base.GoBack();    
        }
    }

    #endregion
    
    #region Private
    
    private bool CheckIfHasUnsavedChanges()
    {
        if (!IsInEditingMode)
        {
            return true;
        }
        
        var initialSystem = Param!.Entity;
        // Compared with TypeDesc, after the same empty-to-Other fallback that is used when
        // loading.
        if (TypesDropdown.IsChangedFromInitialSelection(GetEntityDropdownFallback(initialSystem!.TypeDesc)))
        {
            return true;
        }

        if (ManufacturerDropdown.IsChangedFromInitialSelection(GetEntityDropdownFallback(initialSystem.Manufact)))
        {
            return true;
        }

        // Text fields compare by value with the entity, so a null entity field and an emptied
        // entry count as different.
        return Description != initialSystem.Desc ||
               ModelNumber != initialSystem.ModelNo ||
               SerialNumber != initialSystem.SerialNo ||
               Location != initialSystem.Location;
    }
    
    /// <summary>
    /// Null or empty becomes the Other string; for example a Manufact of "" yields
    /// AppStrings.Other.
    /// </summary>
    private static string GetEntityDropdownFallback(string? field) => string.IsNullOrEmpty(field) ? AppStrings.Other : field;
    
    private Entities.System GetResultSystem(Guid id)
    {
        // Choosing Other sets type and manufacturer to null; otherwise the type entity is
        // recovered from SystemTypes by its description, and the manufacturer is kept as its
        // displayed description text.
        var type = TypesDropdown.SelectedOption == AppStrings.Other ? null :
            TypesDropdown.TryGetOriginalObject(SystemTypes, t => t.Desc);
        var manufacturer = ManufacturerDropdown.SelectedOption == AppStrings.Other ? null :
            ManufacturerDropdown.SelectedOption;
        
        return new Entities.System
        {
            Id = id,
            Location = Location,
            Desc = Description,
            SerialNo = SerialNumber,
            ModelNo = ModelNumber,
            Manufact = manufacturer,
            Type = type?.Type,
            TypeDesc = type?.Desc
        };
    }

    /// <summary>
    /// Reuses the existing entity Id. It calls base.GoBack so the unsaved-changes prompt is
    /// skipped, which would otherwise fire because the form still differs from Param.Entity.
    /// </summary>
    private async Task SaveEditedSystemAsync()
    {
        var newSystem = GetResultSystem(Param!.Entity!.Id);
        
        await SystemsManager.ChangeExistingSystem(Param.OrderId, newSystem);
        base.GoBack();
        
        // OrderSystemsViewModel reloads its list when this message is published.
        BusManager.Publish(new RefreshSystemsMessage(this));
        Toast.ShowToast(AppStrings.SystemUpdated);
    }

    private async Task AddNewSystemAsync()
    {
        // Uses the id generated when the create-mode parameter was built, so the saved system
        // matches the SystemNumber shown on the form.
        var result = GetResultSystem(Param!.NewSystemId);
        
        await SystemsManager.SaveNewSystem(Param!.OrderId, result);
        base.GoBack();
        
        BusManager.Publish(new RefreshSystemsMessage(this));
        Toast.ShowToast(AppStrings.SystemAdded);
    }
    
    /// <summary>
    /// Removes the handlers added in the constructor, only on explicit disposal.
    /// </summary>
    protected override void Dispose(bool isDisposing)
    {
        base.Dispose(isDisposing);
        
        if (isDisposing)
        {
            TypesDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;
            ManufacturerDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;
        }
    }

    #endregion
}

/// <summary>
/// Navigation parameter for the form: the order-only constructor sets create mode with a fresh
/// NewSystemId, and the entity constructor sets edit mode and leaves NewSystemId as Guid.Empty.
/// </summary>
public class CreateOrEditSystemParam
{
    /// <summary>
    /// This parameterless constructor, together with [JsonProperty] on the private setters, lets
    /// Newtonsoft.Json rebuild an instance.
    /// </summary>
    public CreateOrEditSystemParam() { }
    
    public CreateOrEditSystemParam(Guid orderId) 
    {
        OrderId = orderId;
        NewSystemId = Guid.NewGuid();
        IsCreateMode = true;
    }
    
    public CreateOrEditSystemParam(Entities.System entity, Guid orderId)
    {
        OrderId = orderId;
        IsCreateMode = false;
        Entity = entity;
    }
    
    /// <summary>
    /// Stays null in create mode, since only the edit constructor assigns it.
    /// </summary>
    [JsonProperty]
    public Entities.System Entity { get; private set; } = null!;
    
    [JsonProperty]
    public bool IsCreateMode { get; private set; }
    
    [JsonProperty]
    public Guid OrderId { get; private set; }
    
    [JsonProperty]
    public Guid NewSystemId { get; private set; }
}
