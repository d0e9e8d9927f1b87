/*
 * Lists the quotes linked to the order whose id arrives as Param. Loading fetches them from the
 * work order manager and wraps each one with the session's price-display setting. It then raises
 * HeaderText so the count shown in the header matches the list. Any published OrderUpdatedMessage
 * triggers a reload. Selecting a quote opens its summary flagged as a linked quote, and the add
 * command opens quote creation for the same order id.
 */
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.LinkedQuotes;

public class OrderLinkedQuotesViewModel : SMBaseFeedViewModel<LinkedQuoteItemViewModel>, IPageParameter<Guid>
{
    [Inject]
    public IWorkOrderManager WorkOrderManager { get; set; }

    [Inject]
    public ISmSessionStorage SmSessionStorage { get; set; }

    public OrderLinkedQuotesViewModel()
    {
        AddQuoteCommand = new RelayCommand(AddQuote);
        // The price setting is read once here, so a later change in session storage is not seen
        // until the page is created again.
        ShouldDisplayPrices = SmSessionStorage.DisplayPrices;
        BusManager.Subscribe<OrderUpdatedMessage>(this, OnAnyOrderUpdated);
    }

    public Guid Param { get; set; }

    public string Title => AppStrings.ViewAddAQuote;

    public string HeaderText => $"{AppStrings.LinkedQuotes} ({base.ItemsCollection.Count})";

    public string EmptyViewTitle => AppStrings.NoLinkedQuotes;

    public string EmptyViewDescription => AppStrings.TapToAddQuote;

    public bool ShouldDisplayPrices { get; }

    public IRelayCommand AddQuoteCommand { get; }

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await base.LoadDataCommand.ExecuteAsync(CancellationToken.None);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        WorkOrder[] quotes = await WorkOrderManager.GetLinkedQuotesAsync(Param);
        base.ItemsCollection.ReplaceWith(quotes.Select((WorkOrder quote) => new LinkedQuoteItemViewModel(quote, ShouldDisplayPrices)));
        // HeaderText is computed from the collection count, so it is raised by name after the
        // items are replaced.
        OnPropertyChanged("HeaderText");
    }

    private void AddQuote()
    {
        NavigateTo(Param, NavigationRoutes.OrderCreateQuote);
    }

    protected override async Task OnItemSelectedAsync(LinkedQuoteItemViewModel item)
    {
        await base.OnItemSelectedAsync(item);
        OrderNavigationParameter param = new OrderNavigationParameter(item.Id, false)
        {
            IsLinkedQuote = true
        };
        NavigateTo(param, NavigationRoutes.OrderSummary);
    }

    private void OnAnyOrderUpdated(OrderUpdatedMessage obj)
    {
        // The load is started without being awaited, so the handler returns before the reload
        // completes.
        base.LoadDataCommand.ExecuteAsync(CancellationToken.None);
    }
}
