/*
 * Adds a labor line to an order or quote by reusing the labor detail edit screen in add mode.
 * Loading reads the signed-in username from the secure store for the employee picker and fills the
 * systems and jobs. It then builds a new Detail from the search item and sets today's date, with
 * start and stop both at the current time. As on the item screen, the add command runs the
 * inherited save command. AddOrUpdate sends the line without components, closes the screen and
 * publishes ItemsUpdatedMessage.
 */
using Mobile.Core.DL;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Resources;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.ViewModels.Order.Items.Details;
using System;
using System.Linq;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;

public class AddNewLaborViewModel : LaborItemDetailEditViewModel, IPageParameter<SearchAddDto>
{
    [TinyIoC.Inject]
    public ISecureStore SecureStore { get; set; }

    public override string Title => AppStrings.AddLaborString;
    public string AddToWorkOrderString => (this as IPageParameter<SearchAddDto>).Param.IsQuote ? AppStrings.AddtoQuoteString : AppStrings.AddtoOrderString;
    
    public IAsyncRelayCommand AddToOrderCommand { get; }
    
    SearchAddDto IPageParameter<SearchAddDto>.Param { get; set; }

    public AddNewLaborViewModel()
    {
        AddToOrderCommand = new AsyncRelayCommand (AddToOrderAsync, CanSaveChanges);
    }

    #region LaborItemDetailEditView Overrides

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        // The session info stored under Constants.SessionKey supplies the username that
        // InitEmployees receives.
        var userInfo = SecureStore.Retrieve<SessionInfo>(Constants.SessionKey);
        var currentUser = userInfo.Username;
        await InitSystems();
        await InitJobs();
        await InitEmployees(currentUser);

        var paramItem = (this as IPageParameter<SearchAddDto>).Param;
        var searchItem = paramItem.SearchItem;

        DetailItem = new Detail()
        {
            ItemGuid = searchItem.Id,
            ItemNo = searchItem.ItemNo,
            Desc = searchItem.Description,
            WhId = "",
            Type = searchItem.Type.SearchTypeToString()
        };

        ItemNumberValue = DetailItem.ItemNo;
        DescriptionValue = DetailItem.Desc;
        PriceValue = searchItem.Retail;

        // The time is captured once so that start and stop get exactly the same time of day.
        var now = DateTime.Now.TimeOfDay;
        Date = DateTime.Today;
        StartTime = now;
        StopTime = now;
        // The formatted date and time texts are raised by name so the view re-reads them after the
        // new values.
        OnPropertyChanged(nameof(DateFormatted));
        OnPropertyChanged(nameof(StartTimeFormatted));
        OnPropertyChanged(nameof(StopTimeFormatted));
        // Start equals stop, so both durations begin at zero rather than empty.
        DurationValue = decimal.Zero;
        BillableDurationValue = decimal.Zero;
    }
    
    protected override async Task<Entities.System[]> GetSystems()
    {
        var systems = await SystemsManager.GetOrderSystems(CurrentOrderId());
        return systems.ToArray();
    }
    
    protected override Guid CurrentOrderId()
    {
        return (this as IPageParameter<SearchAddDto>).Param.OrderId;
    }

    protected override async Task AddOrUpdate()
    {
        // A labor line carries no components, so an empty array is passed.
        await ItemsManager.AddItemsDetailsAsync(CurrentOrderId(), DetailItem, Array.Empty<SearchItemComponentDTO>());
        GoBack();
        BusManager.Publish(new ItemsUpdatedMessage(this, AppStrings.ItemAdded));
    }

    protected override void UpdateSaveButtonState()
    {
        // Hook called by the base class. It refreshes the enabled state of AddToOrderCommand from
        // CanSaveChanges.
        AddToOrderCommand.NotifyCanExecuteChanged();
    }

    protected override bool CanSaveChanges()
    {
        // Unlike the stock item screen, quantity and price presence are not checked here; the save
        // reads both durations, so they must hold values.
        return !HasExtendedPriceError && DurationValue.HasResult && BillableDurationValue.HasResult;
    }
    
    #endregion
    
    #region Private
    
    private async Task AddToOrderAsync()
    {
        await SaveCommand.ExecuteAsync(null);
    }

    protected override bool ShouldTrackUnsavedChanges()
    {
        return false;
    }
    #endregion
}
