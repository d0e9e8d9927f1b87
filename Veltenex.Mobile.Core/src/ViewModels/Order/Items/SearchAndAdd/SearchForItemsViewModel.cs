/*
 * Item search screen for one work order, whose id arrives as Param. Loading fetches the order,
 * then concurrently the category, subcategory and manufacturer lookups, each prefixed with an All
 * entry, plus the search fields and item types. Each filter chip opens a radio-button dialog and
 * stores the chosen position as an index into its list. Index 0 counts as no filter for every list
 * except the search-field one. SearchAsync turns those indices into codes for
 * ItemsManager.SearchAsync and fills the feed with result rows. Each row's Add routes its item by
 * type to the matching add screen with a SearchAddDto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services.ActionSheet;
using Mobile.Core.Utilities.RadioButtonDialog;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Common;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;

public class SearchForItemsViewModel : SMBaseFeedViewModel<SearchResultItemViewModel>, IPageParameter<Guid>
{
    #region Injected properties
    [Inject]
    public IWorkOrderManager WorkOrderManager { get; set; }
    [Inject]
    public ITextModalSheet TextModalSheet { get; set; }
    [Inject]
    public IItemsManager ItemsManager { get; set; }
    [Inject]
    public IRadioButtonDialog RadioButtonDialog { get; set; }
    [Inject]
    public RunWithConnectivityVeltenex RunWithConnectivity { get; set; }
    #endregion

    #region Private fields

    #region Lookups
    /// <summary>
    /// LoadDataAsync fills these lookup lists, and all chip and search code indexes into them, so
    /// they must be loaded before any chip or search runs.
    /// </summary>
    private List<ItPriCat> categories;
    private List<ItSubCat> subCategories;
    /// <summary>
    /// Holds the subcategories currently offered: either the full list, or only those under the
    /// selected category with their own All entry at index 0. SelectedSubCategoryIndex indexes this
    /// list, not subCategories.
    /// </summary>
    private List<ItSubCat> subCategoriesToDisplay;
    private List<SystemManufacturer> manufacturers;
    private List<SearchFieldCategory> searchFields;
    private List<SearchItemType> itemTypes;
    #endregion

    #region Search filters
    private string searchQuery;

    /// <summary>
    /// Positions chosen in each chip's dialog, all starting at 0. For the search field, 0 is item
    /// description; for the others, 0 means no filter.
    /// </summary>
    private int SelectedCategoryIndex;
    private int SelectedSubCategoryIndex;
    private int SelectedManufacturersIndex;
    private int SelectedSearchFieldIndex;
    private int SelectedItemTypeIndex;
    #endregion

    /// <summary>
    /// Stays false until the first search, so the empty-results view isn't shown on a fresh screen.
    /// </summary>
    private bool searchStarted;
    /// <summary>
    /// Kept so that a category change can clear the subcategory chip.
    /// </summary>
    private ChipItemViewModel subCategoryChip;
    /// <summary>
    /// Loaded in LoadDataAsync; Add reads its IsQuote, so it must be set before any Add.
    /// </summary>
    private WorkOrder order;
    #endregion

    #region Public properties
    public Guid Param { get; set; }

    #region Strings
    public string Title => AppStrings.SearchForItemsTitle;
    public string SearchPlaceholderString => AppStrings.Search;

    public string EmptyViewTitle => AppStrings.NoItemsSearchResultsTitle;
    public string EmptyViewDescription => AppStrings.NoItemsSearchResultsDescription;

    /// <summary>
    /// SearchAsync raises this change by hand, because the value depends on a plain field.
    /// </summary>
    public bool IsSearchEmpty => searchStarted && IsEmpty;
    #endregion

    #region View Binding
    public string SearchQuery { get => searchQuery; set => SetProperty(ref searchQuery, value); }
    #endregion

    #region Commands
    public IRelayCommand<SearchResultItemViewModel> AddCommand { get; }

    public IRelayCommand<string> ShowMoreCommand { get; }

    public IAsyncRelayCommand<ChipItemViewModel> ChipSelectedCommand { get; }

    public IAsyncRelayCommand SearchCommand { get; }
    #endregion

    #region Views

    public ObservableRangeCollection<ChipItemViewModel> ChipsCollection { get; }
    #endregion
    #endregion

    #region Constructor
    public SearchForItemsViewModel()
    {
        AddCommand = new RelayCommand<SearchResultItemViewModel>(Add);
        ShowMoreCommand = new AsyncRelayCommand<string>(ShowMore);
        ChipSelectedCommand = new AsyncRelayCommand<ChipItemViewModel>(OnChipSelectedAsync);
        SearchCommand = new AsyncRelayCommand(SearchAsync);

        subCategoryChip = new ChipItemViewModel(AppStrings.SubCategory, ChipActionType.SubCategory, false);

        // This order sets the display order only; each chip's behaviour comes from its action type
        // in OnChipSelectedAsync.
        ChipsCollection = new()
        {
            new ChipItemViewModel(
                AppStrings.ItemDescription,
                ChipActionType.SearchField,
                true),
            new ChipItemViewModel(
                AppStrings.Category,
                ChipActionType.Category,
                false),
            subCategoryChip,
            new ChipItemViewModel(
                AppStrings.Manufacturer,
                ChipActionType.Manufacturers,
                false),
            new ChipItemViewModel(
                AppStrings.Type,
                ChipActionType.ItemType,
                false),
        };
    }
    #endregion

    #region Overriden methods
    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(System.Threading.CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);
        
        // The order loads before the lookups start, so the three lookup calls below run
        // concurrently only with each other.
        order = await WorkOrderManager.GetWorkOrderAsync(Param);

        var categoriesTask = ItemsManager.GetPrimaryCategories();
        var subCategoriesTask = ItemsManager.GetSubCategories();
        var manufacturersTask = ItemsManager.GetManufacturers();

        await Task.WhenAll(categoriesTask, subCategoriesTask, manufacturersTask);

        // Reading Result doesn't block here, because WhenAll has already completed all three
        // tasks.
        categories = PopulateLookupsWithAllOption(categoriesTask.Result);
        subCategories = PopulateLookupsWithAllOption(subCategoriesTask.Result);
        manufacturers = PopulateLookupsWithAllOption(manufacturersTask.Result);
        searchFields = GetSearchFields();
        // Item types follow Enum.GetValues order, sorted by underlying value. Choosing position 0
        // sends SearchItemType.None to the search, whichever member sits there.
        itemTypes = Enum.GetValues(typeof(SearchItemType)).Cast<SearchItemType>().ToList();

        // Builds the subcategory list for the current category index, so the subcategory chip
        // works before any category is chosen.
        RefreshSubcategoriesToDisplay();
    }
    #endregion

    #region Methods
    private void Add(SearchResultItemViewModel item)
    {
        // Routes by item type, and StockItem, NonStock and Service share one add screen. Any other
        // type falls to default, and nothing opens.
        var param = new SearchAddDto(Param, item.Entity, order.IsQuote);
        switch (item.Entity.Type)
        {
            case SearchItemType.StockItem:
            case SearchItemType.NonStock:
            case SearchItemType.Service:
                NavigateTo(param, NavigationRoutes.AddNewItem);
                break;
            case SearchItemType.Labor:
                NavigateTo(param, NavigationRoutes.AddNewLabor);
                break;
            case SearchItemType.Template:
                NavigateTo(param, NavigationRoutes.AddNewTemplate);
                break;
            case SearchItemType.FlatRate:
                NavigateTo(param, NavigationRoutes.AddNewFlatRate);
                break;
            default:
                return;
        }
    }

    private async Task ShowMore(string details)
    {
        await TextModalSheet.ShowTextModalSheetAsync(details);
    }

    #region Lookups handling
    /// <summary>
    /// Copies the lookup into a new list and inserts an All entry at index 0, with Code and Desc
    /// both set to the All string. This is why filter index 0 means no filter.
    /// </summary>
    private List<T> PopulateLookupsWithAllOption<T>(IEnumerable<T> list) where T : LookUp, new()
    {
        var result = list.ToList();
        result.Insert(0, new T() { Code = AppStrings.All, Desc = AppStrings.All });
        return result;
    }

    private void RefreshSubcategoriesToDisplay()
    {
        // With no category selected, every subcategory is offered, and that list already starts
        // with All.
        if (SelectedCategoryIndex <= 0)
        {
            subCategoriesToDisplay = subCategories;
            return;
        }

        var selectedCategoryCode = categories[SelectedCategoryIndex].Code;
        // For example, a category at index 2 with code X keeps only subcategories whose PriCat
        // equals X. A new All entry is then put back at 0, so index 0 still means no filter.
        subCategoriesToDisplay = subCategories.Where(sc => string.Equals(sc.PriCat, selectedCategoryCode)).ToList();
        subCategoriesToDisplay.Insert(0, new ItSubCat() { Code = AppStrings.All, Desc = AppStrings.All });
    }

    /// <summary>
    /// Each case shows its dialog at the current index, stores the returned index and marks the
    /// chip applied when the index is past 0. The search-field chip is always applied, and its
    /// title becomes the chosen field's title.
    /// </summary>
    private async Task OnChipSelectedAsync(ChipItemViewModel chip)
    {
        var index = 0;
        switch(chip.ActionType)
        {
            case ChipActionType.SearchField:
                index = await ShowDialogAsync(
                    AppStrings.SearchBy,
                    SelectedSearchFieldIndex,
                    searchFields.Select(s => s.Title));

                SelectedSearchFieldIndex = index;
                chip.IsApplied = true;
                chip.Title = searchFields[SelectedSearchFieldIndex].Title;
                break;
            case ChipActionType.Category:
                var oldSelectedCategoryIndex = SelectedCategoryIndex;

                index = await ShowDialogAsync(
                    AppStrings.FilterByCategory,
                    SelectedCategoryIndex,
                    categories.Select(s => s.Desc));

                SelectedCategoryIndex = index;
                chip.IsApplied = SelectedCategoryIndex > 0;

                // A new category rebuilds subCategoriesToDisplay, so the old subcategory index
                // could point into a different list or past its end. It is reset to All and its
                // chip is cleared.
                if (oldSelectedCategoryIndex != SelectedCategoryIndex)
                {
                    RefreshSubcategoriesToDisplay();
                    subCategoryChip.IsApplied = false;
                    SelectedSubCategoryIndex = 0;
                }
                break;
            case ChipActionType.SubCategory:
                index = await ShowDialogAsync(
                    AppStrings.FilterBySubCategory,
                    SelectedSubCategoryIndex,
                    subCategoriesToDisplay.Select(s => s.Desc));

                SelectedSubCategoryIndex = index;
                chip.IsApplied = SelectedSubCategoryIndex > 0;
                break;
            case ChipActionType.Manufacturers:
                index = await ShowDialogAsync(
                    AppStrings.FilterByManufacturers,
                    SelectedManufacturersIndex,
                    manufacturers.Select(s => s.Desc));

                SelectedManufacturersIndex = index;
                chip.IsApplied = SelectedManufacturersIndex > 0;
                break;
            case ChipActionType.ItemType:
                index = await ShowDialogAsync(
                    AppStrings.FilterByItemType,
                    SelectedItemTypeIndex,
                    itemTypes.Select(GetStringFromItemType));

                SelectedItemTypeIndex = index;
                chip.IsApplied = SelectedItemTypeIndex > 0;
                break;
        }
    }
    #endregion

    #region TinyUtils
    /// <summary>
    /// Returns the picked index, or the index passed in when the dialog result holds no value, so
    /// the stored selection stays as it was.
    /// </summary>
    private async Task<int> ShowDialogAsync(string title, int selectedIndex, IEnumerable<string> list)
    {
        var result = await RadioButtonDialog.ShowRadioButtonDialog(
                    title,
                    AppStrings.OkButtonTitle,
                    AppStrings.CancelButtonTitle,
                    selectedIndex,
                    false,
                    list.ToArray());

        return result.TryGetValue(out var index) ? index : selectedIndex;
    }
    #endregion

    private async Task SearchAsync()
    {
        // Runs the search under the connectivity wrapper with a loading animation, passing
        // GenericErrorMessage as the failure text.
        await RunWithConnectivity.RunWithGifLoadingAnimation(async () =>
        {
            // Index 0 in any filter sends an empty code, or SearchItemType.None for type, rather
            // than the All entry's code.
            var result = await ItemsManager.SearchAsync(
                searchFields[SelectedSearchFieldIndex].Value,
                SearchQuery,
                SelectedCategoryIndex > 0 ? categories[SelectedCategoryIndex].Code : string.Empty,
                SelectedSubCategoryIndex > 0 ? subCategoriesToDisplay[SelectedSubCategoryIndex].Code : string.Empty,
                SelectedManufacturersIndex > 0 ? manufacturers[SelectedManufacturersIndex].Code : string.Empty,
                SelectedItemTypeIndex > 0 ? itemTypes[SelectedItemTypeIndex] : SearchItemType.None
            );

            var viewModels = result.Select(searchItem =>
                new SearchResultItemViewModel(searchItem, AddCommand, ShowMoreCommand)).ToList();

            // Results replace the previous feed contents rather than appending to them.
            ItemsCollection.ReplaceWith(viewModels);
        }, null, AppStrings.GenericErrorMessage, false);

        // Set after the wrapper returns; raising IsSearchEmpty then lets the empty view appear.
        searchStarted = true;
        OnPropertyChanged(nameof(IsSearchEmpty));
    }

    /// <summary>
    /// Value is the field key passed to the search; index 0, item description, is the default.
    /// </summary>
    private List<SearchFieldCategory> GetSearchFields()
    {
        return new List<SearchFieldCategory>
        {
            new SearchFieldCategory(AppStrings.ItemDescription, "desc"),
            new SearchFieldCategory(AppStrings.ItemNumber, "itemNo"),
        };
    }

    /// <summary>
    /// Gives the label for each type in the type dialog; any member not listed shows as All.
    /// </summary>
    private static string GetStringFromItemType(SearchItemType searchItemType) => searchItemType switch
    {
        SearchItemType.StockItem => AppStrings.StockItem,
        SearchItemType.NonStock => AppStrings.NonStockItem,
        SearchItemType.Labor => AppStrings.LaborItem,
        SearchItemType.Template => AppStrings.TemplateItem,
        SearchItemType.FlatRate => AppStrings.FlatRateItem,
        SearchItemType.Service => AppStrings.ServiceItem,
        _ => AppStrings.All,
    };
    #endregion
}
