/*
 * View model for a search screen where the user picks items to add to a purchase order. Loading
 * fetches categories, sub-categories and manufacturers in parallel and puts an "All" entry at the
 * front of each. It then fills the list with open stock and non-stock lines from the work order in
 * Param, or with a hint row only. Chips open radio dialogs whose chosen indices are kept in
 * fields, and SearchAsync reads those indices to build the query. Param must be set before
 * InitializeAsync, because LoadDataAsync reads it without a null check.
 */
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Messages;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;


namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders;

/// <summary>
/// ItemsCollection mixes section header rows with item rows; both are typed as
/// SearchItemsFeedItemViewModel.
/// </summary>
public class SearchItemsForPurchaseOrderViewModel : SMBaseFeedViewModel<SearchItemsFeedItemViewModel>,
    IPageParameter<SearchItemForPoParameter>
{
    // service instances
    [Inject]
    public Services.ActionSheet.ITextModalSheet TextModalSheet { get; set; }

    [Inject]
    public IItemsManager ItemsManager { get; set; }

    [Inject]
    public global::Mobile.Core.Utilities.RadioButtonDialog.IRadioButtonDialog RadioButtonDialog { get; set; }

    [Inject]
    public RunWithConnectivityVeltenex RunWithConnectivity { get; set; }

    [Inject]
    public global::Mobile.Core.Utilities.IToast Toast { get; set; }

    [Inject]
    public Managers.WorkOrder.IWorkOrderManager WorkOrderManager { get; set; }

    // search vars
    string SearchQueryString;
    /// <summary>
    /// Each lookup list gets an "All" entry at index 0, so a selected index of 0 means no filter;
    /// the lists stay null until LoadDataAsync has run.
    /// </summary>
    List<ItPriCat> Categories;
    List<ItSubCat> SubCategories;
    List<SystemManufacturer> Manufacturers;
    List<SearchFieldCategory> SearchFields;

    /// <summary>
    /// Index 0 is None, which the dialog shows as "All"; SelectedItemTypeIndex indexes straight
    /// into this array.
    /// </summary>
    private readonly SearchItemType[] ItemTypes = new SearchItemType[] { SearchItemType.None, SearchItemType.StockItem, SearchItemType.NonStock };

    /// <summary>
    /// Positions in the lists above, chosen through the chip dialogs; all start at 0, which is the
    /// "All" entry, or item description for the search field.
    /// </summary>
    int SelectedCategoryIndex;
    int SelectedSubCategoryIndex;
    int SelectedManufacturersIndex;
    int SelectedSearchFieldIndex;
    int SelectedItemTypeIndex;

    public SearchItemsForPurchaseOrderViewModel()
    {
        // AddCommand and ShowMoreCommand are handed to every row view model, so taps on a row call
        // back into this class.
        AddCommand = new RelayCommand<SearchItemsForPurchaseOrderItemViewModel>(AddItemToPo);
        ShowMoreCommand = new AsyncRelayCommand<string>(ShowMore);
        ChipSelectedCommand = new AsyncRelayCommand<ChipItemViewModel>(OnChipSelectedAsync);
        SearchCommand = new AsyncRelayCommand(SearchAsync);

        // Only the search-field chip gets true as its third argument, which matches
        // SelectedSearchFieldIndex starting at item description; OnChipSelectedAsync routes each
        // chip by its ChipActionType, not by its position.
        ChipsCollection = new ObservableRangeCollection<ChipItemViewModel>()
        {
            new(AppStrings.ItemDescription,  ChipActionType.SearchField, true),
            new( AppStrings.Category,        ChipActionType.Category, false),
            new( AppStrings.SubCategory,     ChipActionType.SubCategory, false),
            new( AppStrings.Manufacturer,    ChipActionType.Manufacturers, false),
            new( AppStrings.Type,            ChipActionType.ItemType, false),
        };
    }

    public string Title => AppStrings.SearchForItemsTitle;

    public string SearchPlaceholderString => AppStrings.SearchForItemsTitle;

    public string SearchButtonTitle => AppStrings.Search;

    public string EmptyViewHint => AppStrings.PoSearchHintMessage;

    public string EmptyViewTitle => AppStrings.NoItemsSearchResultsTitle;

    public string EmptyViewDescription => AppStrings.NoItemsSearchResultsDescription;

    /// <summary>
    /// True only once a search has run and the list is empty, so the no-results view never shows on
    /// first entry.
    /// </summary>
    public bool IsSearchEmpty => SearchStarted && IsEmpty;

    /// <summary>
    /// Set by SearchAsync and never reset.
    /// </summary>
    bool SearchStarted = false;

    public string SearchQuery
    {
        get => SearchQueryString;
        set => SetProperty(ref SearchQueryString, value);
    }

    public IRelayCommand<SearchItemsForPurchaseOrderItemViewModel> AddCommand { get; }

    public IRelayCommand<string> ShowMoreCommand { get; }

    public IAsyncRelayCommand<ChipItemViewModel> ChipSelectedCommand { get; }

    public IAsyncRelayCommand SearchCommand { get; }

    public ObservableRangeCollection<ChipItemViewModel> ChipsCollection { get; }

    public SearchItemForPoParameter Param { get; set; }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        //This task run all the 3 reuests in parallel.
        var categoriesTask = ItemsManager.GetPrimaryCategories();
        var subCategoriesTask = ItemsManager.GetSubCategories();
        var manufacturersTask = ItemsManager.GetManufacturers();

        // Awaiting all three tasks first means the .Result reads below do not block; if a request
        // fails, the await rethrows and none of the lookups are assigned.
        await Task.WhenAll(categoriesTask, subCategoriesTask, manufacturersTask);

        Categories = PopulateLookupsWithAllOption(categoriesTask.Result);
        SubCategories = PopulateLookupsWithAllOption(subCategoriesTask.Result);
        Manufacturers = PopulateLookupsWithAllOption(manufacturersTask.Result);
        SearchFields = GetSearchFields();

        // Param.ExcludeIds is passed to Contains, so it must not be null when the order has
        // details.
        await TryPrepopulateListFromOrderItems(Param.OrderId, Param.ExcludeIds);
    }

    /// <summary>
    /// Keeps lines that are stock or non-stock, have an item template id, are not yet on a PO
    /// (PoHdrGuid null) and are not excluded. For example, with 4 details where one is already on a
    /// PO and one is excluded, 2 rows are shown under the two headers.
    /// </summary>
    private async Task TryPrepopulateListFromOrderItems(Guid? orderId, Guid[] paramExcludeIds)
    {
        if (orderId == null)
        {
            DisplayEmptyEntryScreen();
            return;
        }

        var order = await WorkOrderManager.GetWorkOrderAsync(orderId.Value);

        // A missing order turns into an empty array here, which leads to the hint-only screen.
        var stockAndNonStockItems = order?.Details
            .Where(d => (d.IsStock() || d.IsNonStock())
                && d.ItemGuid != null
                && d.PoHdrGuid == null
                && !paramExcludeIds.Contains(d.Id))
            .ToArray() ?? [];

        if (!stockAndNonStockItems.Any())
        {
            DisplayEmptyEntryScreen();
            return;
        }

        // The capacity leaves room for the two section headers: the hint header, then the "found
        // in order" header.
        var orderItems = new List<SearchItemsFeedItemViewModel>(stockAndNonStockItems.Length + 2)
        {
            new SearchItemsSectionFeedItemViewModel(isFoundInOrder: false,
                AppStrings.PoSearchHintMessage),
            new SearchItemsSectionFeedItemViewModel(isFoundInOrder: true, AppStrings.FoundInOrder),
        };

        // Fetched once and shared by every row built from this order.
        var closestScheduleDate = await WorkOrderManager.GetClosestScheduledDate(order);
        var items = stockAndNonStockItems.Select(i => CreateItemViewModel(i, order, closestScheduleDate));
        orderItems.AddRange(items);

        ItemsCollection.ReplaceWith(orderItems);
    }

    private void DisplayEmptyEntryScreen()
    {
        //Item collection should not be empty to be able to show the Hint create.
        ItemsCollection.ReplaceWith(new[]
        {
            (SearchItemsFeedItemViewModel)new SearchItemsSectionFeedItemViewModel(
                isFoundInOrder: false,
                AppStrings.PoSearchHintMessage)
        });
    }

    /// <summary>
    /// Publishes the entity, its cost data and this view model as sender on the bus, then shows a
    /// toast; it does not navigate, so several items can be added in a row.
    /// </summary>
    private void AddItemToPo(SearchItemsForPurchaseOrderItemViewModel item)
    {
        BusManager.Publish(new ItemAddedToPurchaseOrderMessage(item.Entity, item.CostData, this));
        Toast.ShowToast(AppStrings.ItemAddedToPOToastMessage, global::Mobile.Core.Utilities.CoreToastLength.Short);
    }

    private async Task ShowMore(string details) =>
        await TextModalSheet.ShowTextModalSheetAsync(details);

    /// <summary>
    /// Copies the input and inserts an entry whose Code and Desc are both "All" at index 0. For
    /// example, [A, B] becomes [All, A, B], and index 2 picks B; the "All" code never reaches the
    /// search, because index 0 is sent as an empty string.
    /// </summary>
    private static List<T> PopulateLookupsWithAllOption<T>(IEnumerable<T> list) where T : LookUp, new()
    {
        var options = list.ToList();
        options.Insert(0, new()
        {
            Code = AppStrings.All,
            Desc = AppStrings.All
        });
        return options;
    }

    async Task OnChipSelectedAsync(ChipItemViewModel chip)
    {
        switch (chip.ActionType)
        {
            case ChipActionType.SearchField:
                // The search-field chip always stays applied, and its title changes to the chosen
                // field.
                SelectedSearchFieldIndex = await ShowDialogAsync(
                    AppStrings.SearchBy, SelectedSearchFieldIndex,
                    SearchFields.Select(s => s.Title));

                chip.IsApplied = true;
                chip.Title = SearchFields[SelectedSearchFieldIndex].Title;

                break;

            case ChipActionType.Category:
                SelectedCategoryIndex = await ShowDialogAsync(
                    AppStrings.FilterByCategory, SelectedCategoryIndex,
                    Categories.Select(s => s.Desc));

                // The filter chips are applied only when a specific value is picked, that is, an
                // index above 0.
                chip.IsApplied = SelectedCategoryIndex > 0;

                break;

            case ChipActionType.SubCategory:
                SelectedSubCategoryIndex = await ShowDialogAsync(
                    AppStrings.FilterBySubCategory, SelectedSubCategoryIndex,
                    SubCategories.Select(s => s.Desc));

                chip.IsApplied = SelectedSubCategoryIndex > 0;

                break;

            case ChipActionType.Manufacturers:
                SelectedManufacturersIndex = await ShowDialogAsync(
                    AppStrings.FilterByManufacturers, SelectedManufacturersIndex,
                    Manufacturers.Select(s => s.Desc));

                chip.IsApplied = SelectedManufacturersIndex > 0;

                break;

            case ChipActionType.ItemType:
                SelectedItemTypeIndex = await ShowDialogAsync(
                    AppStrings.FilterByItemType, SelectedItemTypeIndex, 
                    ItemTypes.Select(GetStringFromItemType));

                chip.IsApplied = SelectedItemTypeIndex > 0;

                break;
        }
    }

    /// <summary>
    /// Opens the radio dialog with the current index preselected. When the result carries no value,
    /// the previous index is returned, so the earlier choice stays in place.
    /// </summary>
    async Task<int> ShowDialogAsync(string title, int selectedIndex,
        IEnumerable<string> list)
    {
        var result = await RadioButtonDialog.ShowRadioButtonDialog(
            title,
            AppStrings.OkButtonTitle,
            AppStrings.CancelButtonTitle,
            selectedIndex,
            false,
            list.ToArray());

        return result.TryGetValue(out int newIndex) ? newIndex : selectedIndex;
    }

    async Task SearchAsync()
    {
        // The list is replaced only inside the wrapped call, after the search result has arrived;
        // the generic error message is passed for failures.
        await RunWithConnectivity.RunWithGifLoadingAnimation(async () =>
        {
            var items = await GetSearchResult();
            ItemsCollection.ReplaceWith(items);
        },
            null,
            AppStrings.GenericErrorMessage,
            false);

        // Runs after the wrapped call returns, so IsSearchEmpty is re-evaluated against whatever
        // the list now holds.
        SearchStarted = true;
        OnPropertyChanged(nameof(IsSearchEmpty));
    }

    async Task<List<SearchItemsFeedItemViewModel>> GetSearchResult()
    {
        // Index 0 and ItemTypes[0] both give None, so this only makes the "All" case explicit.
        var searchItemType = SelectedItemTypeIndex > 0 ?
            ItemTypes[SelectedItemTypeIndex] : SearchItemType.None;

        // Filters left at index 0 are sent as empty strings; the search field is sent by its
        // Value, "desc" or "itemNo".
        var result = await ItemsManager.SearchAsync(
            SearchFields[SelectedSearchFieldIndex].Value,
            SearchQuery,
            SelectedCategoryIndex > 0 ? Categories[SelectedCategoryIndex].Code : string.Empty,
            SelectedSubCategoryIndex > 0 ? SubCategories[SelectedSubCategoryIndex].Code : string.Empty,
            SelectedManufacturersIndex > 0 ? Manufacturers[SelectedManufacturersIndex].Code : string.Empty,
            searchItemType);

        // With no type chosen, the results are narrowed to stock and non-stock items here. Every
        // row needs an Id, because CreateItemViewModel reads Id.Value.
        var viewModels = (
            searchItemType == SearchItemType.None ? result.Where(i => (i.Type is SearchItemType.StockItem or SearchItemType.NonStock) && i.Id != null) : result.Where(i => i.Id != null))
            .Select(CreateItemViewModel)
            .ToList();

        // No header row is added, so the list really is empty and IsSearchEmpty can become true,
        // unlike on the entry screen.
        if (viewModels.Count == 0)
        {
            return new List<SearchItemsFeedItemViewModel>();
        }

        // Marked before the header is inserted at index 0; the insert shifts positions, but the
        // marked row is still last.
        viewModels[^1].IsLast = true;
        viewModels.Insert(0, new SearchItemsSectionFeedItemViewModel(
            isFoundInOrder: false,
            AppStrings.PoSearchHintMessage));

        return viewModels;
    }

    /// <summary>
    /// Builds a blueprint linked to the work order line, with order id and number, detail id, job
    /// and the shared schedule date. ItemGuid! is safe only because the filter in
    /// TryPrepopulateListFromOrderItems drops lines without it.
    /// </summary>
    SearchItemsForPurchaseOrderItemViewModel CreateItemViewModel(Detail d,
        WorkOrder order, DateTime? closestScheduleDate)
    {
        var param = new PoDetailBlueprint()
        {
            ItemNo = d.ItemNo,
            ItemTemplateId = d.ItemGuid!.Value,
            Desc = d.Desc,
            Type = d.Type,
            Qty = (decimal)d.QtyOrd,
            Price = d.Price,
            Extended = d.Extended,
            OrderId = order.Id,
            OrderNo = order.OrderNo,
            OrderDetId = d.Id,
            JobId = d.JobGuid,
            ScheduleDate = closestScheduleDate
        };

        return new SearchItemsForPurchaseOrderItemViewModel(
            param,
            AddCommand,
            ShowMoreCommand);
    }

    /// <summary>
    /// Search results carry no order link. Qty is 1, so Price and Extended are both the cost; for
    /// example, a cost of 12.50 gives an extended value of 12.50.
    /// </summary>
    SearchItemsFeedItemViewModel CreateItemViewModel(SearchItemDTO searchItemDto)
    {
        var param = new PoDetailBlueprint()
        {
            ItemNo = searchItemDto.ItemNo,
            ItemTemplateId = searchItemDto.Id.Value,
            Desc = searchItemDto.Description,
            Type = searchItemDto.Type.GetSearchTypeString(),
            Qty = 1,
            Price = searchItemDto.Cost,
            Extended = searchItemDto.Cost,
            OrderId = null,
            OrderNo = null,
            OrderDetId = null,
            JobId = null,
            ScheduleDate = null
        };

        return new SearchItemsForPurchaseOrderItemViewModel(
            param,
            AddCommand,
            ShowMoreCommand,
            searchItemDto);
    }

    /// <summary>
    /// The order matters: index 0 is item description, which the initial chip and
    /// SelectedSearchFieldIndex = 0 assume.
    /// </summary>
    static List<SearchFieldCategory> GetSearchFields() =>
        [
            new SearchFieldCategory(AppStrings.ItemDescription, "desc"),
            new SearchFieldCategory(AppStrings.ItemNumber, "itemNo"),
        ];

    /// <summary>
    /// None, and any other value, is shown as "All".
    /// </summary>
    static string GetStringFromItemType(SearchItemType searchItemType) =>
        searchItemType switch
        {
            SearchItemType.StockItem => AppStrings.StockItem,
            SearchItemType.NonStock => AppStrings.NonStockItem,
            _ => AppStrings.All
        };

    /// <summary>
    /// Title is what the dialog and chip show; Value is the field key passed to
    /// ItemsManager.SearchAsync.
    /// </summary>
    class SearchFieldCategory
    {
        public SearchFieldCategory(string title, string value)
        {
            Title = title;
            Value = value;
        }

        public string Title { get; }

        public string Value { get; }
    }
}
