/*
 * Shows the components of a searched item as a selectable list, and keeps an include-all toggle
 * and a selected-count title in step with each component's selection. LoadDataAsync builds one
 * view model per component, injects its dependencies, subscribes to its selection event and
 * computes the count before filling the collection. Each selection change calls
 * CalculateIncludedItems, which sets IncludeAllItems from the count. Setting IncludeAllItems
 * directly pushes the new value to every item when any item disagrees with it.
 */
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services.ActionSheet;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd.Abstract;

public abstract class BaseAddItemWithComponentsFeedViewModel : SMBaseFeedViewModel<ComponentItemViewModel>, IPageParameter<SearchAddDto>
{
    private bool _includeAllItems;

    [Inject]
    public ITextModalSheet TextModalSheet { get; set; }

    public string IncludeItemsTitle => AppStrings.IncludeItems;
    public bool HasIncludedItems { get; private set; }

    public bool IncludeAllItems
    {
        get => _includeAllItems;
        set
        {
            if (SetProperty(ref _includeAllItems, value))
            {
                // Items are rewritten only when at least one item disagrees with the new value.
                if (_includeAllItems && ItemsCollection.Any(item => !item.IsSelected)
                    || !_includeAllItems && ItemsCollection.All(item => item.IsSelected))
                {
                    // If value changed set for all items and unregister/register events to avoid unnecessary updates
                    foreach (var item in ItemsCollection)
                    {
                        item.SelectionChanged -= OnComponentItemVmSelectionChanged;
                        item.IsSelected = _includeAllItems;
                        item.SelectionChanged += OnComponentItemVmSelectionChanged;
                    }
                }

                // CalculateIncludedItems sets IncludeAllItems again; the recursion stops because
                // SetProperty returns false for an unchanged value.
                CalculateIncludedItems(ItemsCollection);
            }
        }
    }

    public string IncludedSelectedItemsCountTitle { get; private set; }
    public SearchAddDto Param { get; set; }

    public IRelayCommand<string> ShowMoreCommand { get; }

    protected BaseAddItemWithComponentsFeedViewModel()
    {
        ShowMoreCommand = new AsyncRelayCommand<string>(ShowMore);
    }

    protected override void Dispose(bool isDisposing)
    {
        if (isDisposing)
        {
            foreach (var item in ItemsCollection)
            {
                item.SelectionChanged -= OnComponentItemVmSelectionChanged;
            }
        }
        
        base.Dispose(isDisposing);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        HasIncludedItems = Param.SearchItem.Components.Count > 0;
        OnPropertyChanged(nameof(HasIncludedItems));

        var items = Param.SearchItem.Components
            .Select(item =>
            {
                var viewModel = new ComponentItemViewModel(item, ShowMoreCommand);
                // Fills the new view model's injected members from the container.
                TinyIoCContainer.Current.BuildUp(viewModel);
                viewModel.SelectionChanged += OnComponentItemVmSelectionChanged;

                return viewModel;
            })
            .ToList();

        // Counted on the new list, before it replaces the collection.
        CalculateIncludedItems(items);

        ItemsCollection.ReplaceWith(items);
    }

    private void CalculateIncludedItems(IList<ComponentItemViewModel> nonLaborItems)
    {
        var selectedItemsCount = nonLaborItems.Count(item => item.IsSelected);
        // Example: 3 of 3 selected turns the toggle on and 2 of 3 turns it off; an empty list
        // counts as all selected.
        IncludeAllItems = selectedItemsCount == nonLaborItems.Count;

        IncludedSelectedItemsCountTitle = $"{selectedItemsCount} {AppStrings.SelectedTitle}";
        OnPropertyChanged(nameof(IncludedSelectedItemsCountTitle));
    }

    private void OnComponentItemVmSelectionChanged(object sender, bool e)
    {
        CalculateIncludedItems(ItemsCollection);
    }

    private async Task ShowMore(string details)
    {
        await TextModalSheet.ShowTextModalSheetAsync(details);
    }
}
