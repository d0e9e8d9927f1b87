/*
 * Backs an edit page for one detail line of a work order: it loads the line, fills the system and
 * job dropdowns, tracks edits against the loaded values, and saves or deletes the line through the
 * items manager. InitializeAsync loads the current order first and then runs the load command, so
 * InitJobs can read the order's job. Each change to the description, price or a dropdown
 * re-evaluates SaveCommand through UpdateSaveButtonState. Saving copies the fields into DetailItem
 * and sends the update. If the manager reports a new price, that price is applied directly, or
 * after the user confirms when prices are shown, before an items-updated message is published and
 * the page goes back.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using Mobile.Core.Mvvm.Common.Collections;
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Mvvm.Common.Extensions;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Managers.Systems;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using TinyIoC;
using SystemEntity = Veltenex.Mobile.Core.Entities.System;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.Details;

public abstract class BaseOrderItemDetailEditViewModel : SMBasePageViewModel
{
	/// <summary>
	/// Two decimal places with group separators, always paired with FloatCulture for displayed
	/// amounts.
	/// </summary>
	private const string TwoDecimalPointsFormat = "N2";

	private string itemNumberValue;
	private string descriptionValue;
	/// <summary>
	/// Protected so LoadDataAsync can set it without running the PriceValue setter.
	/// </summary>
	protected OptionalResult<decimal> priceValue;
	private bool hasExtendedPriceError;
	private string extendedPriceErrorMessage;

	[Inject]
	public IDialog Dialog { get; set; }

	[Inject]
	public ITextModalSheet TextModalSheet { get; set; }

	[Inject]
	public IItemsManager ItemsManager { get; set; }

	[Inject]
	public SystemsManager SystemsManager { get; set; }

	[Inject]
	public IWorkOrderManager WorkOrderManager { get; set; }

	[Inject]
	public ISmSessionStorage SmSessionStorage { get; set; }

	[Inject]
	public IToast Toast { get; set; }

	[Inject]
	public IActionSheetService ActionSheetService { get; set; }

	protected WorkOrder CurrentOrder { get; private set; }
	/// <summary>
	/// Extended amount from the last read of ExtendedPriceValue, or zero when that amount was over
	/// the threshold.
	/// </summary>
	protected decimal LastCalculatedExtendedPrice { get; private set; }
	private SystemEntity[] Systems { get; set; }
	private System.Guid? JobId { get; set; }
	/// <summary>
	/// Captured at load and compared by CheckIfHasUnsavedChanges to decide whether anything was
	/// edited.
	/// </summary>
	private decimal InitialPriceValue { get; set; }
	private string InitialSystemValue { get; set; }
	private string InitialJobValue { get; set; }

	public abstract string Title { get; }

	public WorkOrderItemsDetailsParameter Param { get; set; }
	protected abstract System.Guid CurrentOrderId();

	protected Detail DetailItem { get; set; }

	public DropdownItemsCollection SystemDropdown { get; private set; }
	public DropdownItemsCollection JobDropdown { get; private set; }

	private static string NoneSelection => AppStrings.None;

	public string SaveString => AppStrings.SaveTitle;
	public string ItemNumberString => AppStrings.ItemNumber;
	public string ItemNumberValue
	{
		get => itemNumberValue;
		set => SetProperty(ref itemNumberValue, value);
	}

	public string DescriptionString => AppStrings.Description;
	public string DescriptionValue
	{
		get => descriptionValue;
		set => SetPropertyAndUpdateSaveButton(ref descriptionValue, value);
	}
	public OptionalResult<decimal> PriceValue
	{
		get => priceValue;
		set
		{
			SetPropertyAndUpdateSaveButton(ref priceValue, value);
			// Refreshes the extended amount and switches its display from the stored value to the
			// calculated one.
			OnExtendedPriceChanged();
		}
	}

	public string ExtendedPriceValue
	{
		get
		{
			// Until the price is edited, this shows the stored Extended of the loaded line; after
			// that it shows CalculateExtendedPrice, which is zero unless a subclass overrides it.
			// Reading this property also sets the error flag, the error message and
			// LastCalculatedExtendedPrice, so the view's binding is what drives this validation.
			var extendedPrice = ShowInitialExtendedPrice ? DetailItem?.Extended ?? decimal.Zero : CalculateExtendedPrice();
			// Example: 10,000,000,000.00 exceeds 9,999,999,999.99, so the error flag is set, which
			// blocks CanSaveChanges, and LastCalculatedExtendedPrice becomes zero.
			HasExtendedPriceError = extendedPrice > ExtendedPriceThreshold;
			LastCalculatedExtendedPrice = HasExtendedPriceError ? decimal.Zero : extendedPrice;
			ExtendedPriceErrorMessage = HasExtendedPriceError ? string.Format(AppStrings.ExtendedPriceErrorMessage, ExtendedPriceThreshold.ToString(TwoDecimalPointsFormat, FloatCulture)) :  null;

			return extendedPrice.ToString(TwoDecimalPointsFormat, FloatCulture);
		}
	}

	public string ExtendedPriceErrorMessage
	{
		get => extendedPriceErrorMessage;
		set => SetProperty(ref extendedPriceErrorMessage, value);
	}

	public bool HasExtendedPriceError
	{
		get => hasExtendedPriceError;
		set => SetPropertyAndUpdateSaveButton(ref hasExtendedPriceError, value);
	}

	public bool ShouldDisplayPrices { get; protected set; }

	public string SystemString => AppStrings.SystemPlaceholder;
	public string JobsSting => AppStrings.Job;
	public string PriceString => AppStrings.Price;
	public string ExtendedPriceString => AppStrings.ExtendedPrice;

	public IRelayCommand DeleteItemCommand { get; }
	public IAsyncRelayCommand SaveCommand { get; }
	public IAsyncRelayCommand ShowFullDescriptionCommand { get; }

	/// <summary>
	/// Starts true so the stored extended amount is shown; the first price edit clears it, and
	/// nothing sets it back.
	/// </summary>
	private bool ShowInitialExtendedPrice = true;

	protected BaseOrderItemDetailEditViewModel()
	{
		SystemDropdown = new DropdownItemsCollection();
		JobDropdown = new DropdownItemsCollection();
		// Both dropdowns route selection changes through DropdownSelectionChanged.
		SystemDropdown.CurrentSelectionChanged += () => DropdownSelectionChanged(SystemDropdown);
		JobDropdown.CurrentSelectionChanged += () => DropdownSelectionChanged(JobDropdown);

		DeleteItemCommand = new RelayCommand(TryDeleteItem, CanDeleteItem);
		SaveCommand = new AsyncRelayCommand(Save, CanSaveChanges);
		ShowFullDescriptionCommand = new AsyncRelayCommand(ShowFullDescription);
		ShouldDisplayPrices = SmSessionStorage.DisplayPrices;
	}

	public override async Task InitializeAsync()
	{
		await base.InitializeAsync();
		// Loaded before LoadDataCommand runs so that InitJobs sees the order's job.
		CurrentOrder = await WorkOrderManager.GetWorkOrderAsync(CurrentOrderId());
		await LoadDataCommand.ExecuteAsync(null);
	}

	protected virtual decimal CalculateExtendedPrice() => decimal.Zero;

	protected override async Task LoadDataAsync(CancellationToken cancellationToken)
	{
        await base.LoadDataAsync(cancellationToken);

        DetailItem = await ItemsManager.GetDetailItemAsync(Param.WorkOrderId, Param.DetailsId);
        await InitSystems(DetailItem.SystemId);
        await InitJobs(DetailItem.JobGuid);

        ItemNumberValue = DetailItem.ItemNo;
		DescriptionValue = DetailItem.Desc;
		InitialPriceValue = DetailItem.Price;
		// Writes the backing field directly so the PriceValue setter does not run and the stored
		// extended amount stays visible; OnExtendedPriceChanged(false) then only refreshes the
		// display.
		SetProperty(ref priceValue, (OptionalResult<decimal>)InitialPriceValue, nameof(PriceValue));
        OnExtendedPriceChanged(false);
	}

	protected virtual void OnSavingItem(Detail itemToSave)
	{
		DetailItem.Desc = DescriptionValue;
		DetailItem.Price = PriceValue.Result;
		DetailItem.Extended = CalculateExtendedPrice();
		// Maps the selected dropdown text back to a system; the id is null when the lookup returns
		// no system.
		DetailItem.SystemId = SystemDropdown.TryGetOriginalObject(Systems, SystemToDropdownValue)?.Id;
		// The only job the dropdown offers is the order's own, so a selection stores JobId and no
		// selection clears it.
		DetailItem.JobGuid = JobDropdown.HasSelection() ? JobId : null;
	}

	protected virtual async Task AddOrUpdate()
	{
		// The first update passes true; the follow-up in SaveWithNewPriceAsync passes false.
		var updateResult = await ItemsManager.UpdateDetailItemAsync(Param.WorkOrderId, Param.DetailsId, DetailItem, true);

		if (updateResult.HasNewPrice)
		{
			var newPrice = updateResult.NewPriceValue;
			await TrySaveWithNewPriceAsync(newPrice);
		}
		else
		{
			SendBusMessageAndGoBack();
		}
	}

	protected async Task InitSystems(Guid? selectedSystemId = null)
	{
		Systems = await GetSystems();

		// A null or unmatched id leaves the dropdown with no initial selection.
		var initialSystem = selectedSystemId is null ? null : Systems.FirstOrDefault(s => s.Id == selectedSystemId);
		InitialSystemValue = initialSystem is null ? null : SystemToDropdownValue(initialSystem);

		// None always comes first, so system entries start at index 1.
		var valuesList = new List<string>(Systems.Length + 1) { NoneSelection };
		valuesList.AddRange(Systems.Select(SystemToDropdownValue));

		SystemDropdown.TryInitWithSelectedValue(valuesList.ToArray(), InitialSystemValue);
		OnPropertyChanged(nameof(SystemDropdown));
	}
	
	protected virtual async Task<SystemEntity[]> GetSystems()
	{
		return (await SystemsManager.GetOrderSystems(Param.WorkOrderId)).ToArray();
	}
	
	/// <summary>
	/// Example: an empty number with title Boiler gives "N/A - Boiler"; number 12 with no title
	/// gives "12".
	/// </summary>
	private static string SystemToDropdownValue(SystemEntity system)
	{
		var title = system.TypeDesc;
		var number = system.SystemNo;
		number = string.IsNullOrWhiteSpace(number) ? "N/A" : number;

		return string.IsNullOrWhiteSpace(title) ? number : $"{number} - {title}";
	}

	protected async Task InitJobs(Guid? selectedJobId = null)
	{
		// The job list offers the order's job only when both its id and number are present.
		var shouldShowSelectedJob = CurrentOrder?.JobId is not null && CurrentOrder?.JobNumber is not null;
		JobId = CurrentOrder?.JobId;
		// Preselects the job only when the line's job id equals the order's job id.
		InitialJobValue = selectedJobId is null || selectedJobId != CurrentOrder?.JobId ? null : CurrentOrder.JobNumber;

		var jobsArray = shouldShowSelectedJob
			? new string[] { NoneSelection, CurrentOrder.JobNumber }
			: new string[] { NoneSelection };

		JobDropdown.TryInitWithSelectedValue(jobsArray, InitialJobValue);
		OnPropertyChanged(nameof(JobDropdown));
	}

	protected virtual void TryDeleteItem() => Dialog.WithDestructiveAction(
		AppStrings.DeleteItem,
		AppStrings.DeleteItemConfirmationMessage,
		DeleteItem,
		() => Task.CompletedTask,
		AppStrings.Delete,
		AppStrings.CancelButtonTitle);

	private async Task DeleteItem()
	{
		await ItemsManager.RemoveDetailItemAsync(Param.WorkOrderId, Param.DetailsId);
		BusManager.Publish(new ItemsUpdatedMessage(this, AppStrings.ItemDeleted));
		base.GoBack();
	}

	private async Task Save()
	{
		OnSavingItem(DetailItem);
		await AddOrUpdate();
	}

	private void SendBusMessageAndGoBack()
	{
		BusManager.Publish(new ItemsUpdatedMessage(this, AppStrings.ItemUpdatedTitle));
		base.GoBack();
	}

    protected virtual bool CanDeleteItem() => true;

	/// <summary>
	/// Save is enabled only with a non-empty description, a price that has a result, no
	/// extended-price error, and some change from the loaded values.
	/// </summary>
	protected virtual bool CanSaveChanges() =>
		!string.IsNullOrEmpty(DescriptionValue)
		&& PriceValue.HasResult
		&& !HasExtendedPriceError
		&& CheckIfHasUnsavedChanges();

	protected virtual bool CheckIfHasUnsavedChanges()
	{
		if (SystemDropdown.IsChangedFromInitialSelection(InitialSystemValue))
		{
			return true;
		}

		if (JobDropdown.IsChangedFromInitialSelection(InitialJobValue))
		{
			return true;
		}

		// A price with no result also counts as a change.
		var hasChanges = DescriptionValue != DetailItem?.Desc || !PriceValue.HasResult || PriceValue.Result != InitialPriceValue;

		return hasChanges;
	}

	protected virtual async Task ShowFullDescription()
	{
		var result = await TextModalSheet.ShowItemsEditEditableTextSheetAsync(DescriptionValue, DescriptionString);
		
		if (result.HasResult)
		{
			DescriptionValue = result.Result;
		}
	}

	protected override void Dispose(bool isDisposing)
	{
		base.Dispose(isDisposing);
		
		if (isDisposing)
		{
			SystemDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;
			JobDropdown.CurrentSelectionChanged -= UpdateSaveButtonState;
		}
	}

	protected bool SetPropertyAndUpdateSaveButton<T>(
		ref T field,
		T newValue,
		[CallerMemberName] string propertyName = null)
	{
		// SetProperty returns false for an equal value, so the command is re-evaluated only on
		// real changes.
		if (!SetProperty(ref field, newValue, propertyName))
		{
			return false;
		}

		UpdateSaveButtonState();
		return true;
	}

	protected virtual void UpdateSaveButtonState()
	{
		SaveCommand.NotifyCanExecuteChanged();
	}

	protected virtual bool ShouldTrackUnsavedChanges() => false;

	protected override void GoBack()
	{
		// Subclasses opt in through ShouldTrackUnsavedChanges; when it is on and edits exist, the
		// user must confirm before leaving.
		if (CheckIfHasUnsavedChanges() && ShouldTrackUnsavedChanges())
		{
			Dialog.WithDestructiveAction(
				AppStrings.UnsavedChanges,
				AppStrings.LeaveMessage,
				async () => base.GoBack(),
				() => Task.CompletedTask,
				AppStrings.Leave, AppStrings.CancelButtonTitle);

			return;
		}

		base.GoBack();
	}

	protected void OnExtendedPriceChanged(bool showCalculated = true)
	{
		// Only a call with showCalculated true ends the initial display; the load path passes
		// false.
		if (showCalculated && ShowInitialExtendedPrice)
		{
			ShowInitialExtendedPrice = false;
		}

		OnPropertyChanged(nameof(ExtendedPriceValue));
	}

	private void DropdownSelectionChanged(DropdownItemsCollection dropdown)
	{
		// Choosing the None entry resets the dropdown to no selection (-1) instead of leaving None
		// selected.
		if (dropdown.SelectedOption == NoneSelection)
		{
			dropdown.CurrentSelection = -1;
		}
		
        UpdateSaveButtonState();
    }

	private async Task TrySaveWithNewPriceAsync(decimal newPrice)
	{
		// With prices hidden, the new price is applied without asking.
		if (!ShouldDisplayPrices)
		{
			await SaveWithNewPriceAsync(newPrice);
			return;
		}

        Dialog.WithOkCancelButtons(AppStrings.ChangePriceTitle,
            string.Format(AppStrings.ChangePriceText,
                PriceValue.Result.ToString(TwoDecimalPointsFormat, FloatCulture),
                newPrice.ToString(TwoDecimalPointsFormat, FloatCulture)),
            async () => await SaveWithNewPriceAsync(newPrice),
            () =>
            {
                // Declining keeps what the first update already saved and still leaves the page.
                SendBusMessageAndGoBack();
                return Task.CompletedTask;
            },
            AppStrings.Yes,
            AppStrings.No);
	}

	private async Task SaveWithNewPriceAsync(decimal newPrice)
	{
		// Goes through the setter so the display switches to the calculated extended amount before
		// it is recomputed.
		PriceValue = newPrice;
		DetailItem.Price = newPrice;
		DetailItem.Extended = CalculateExtendedPrice();

		await ItemsManager.UpdateDetailItemAsync(Param.WorkOrderId, Param.DetailsId, DetailItem, false);
		SendBusMessageAndGoBack();
	}

	private static readonly decimal ExtendedPriceThreshold = 9_999_999_999.99M;
	private static readonly CultureInfo FloatCulture = Constants.PaymentCulture;
}
