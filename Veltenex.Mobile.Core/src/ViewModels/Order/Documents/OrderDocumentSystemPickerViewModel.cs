/*
 * Lists the systems of one order, whose id arrives as the page parameter, so the user can link one
 * of them to a document. Loading fetches the order to build a title prefixed with quote or order,
 * then fills the feed with the order's systems, and a RefreshSystemsMessage reloads it. A long
 * press asks for confirmation. If the user confirms, the page publishes the chosen system id in
 * OrderDocumentSystemLinkedMessage and navigates back, and subscribers of that message act on it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Managers.Document;
using Veltenex.Mobile.Core.Managers.Systems;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Documents.Messages;
using Veltenex.Mobile.Core.ViewModels.Order.Systems;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Documents
{
    public class OrderDocumentSystemPickerViewModel : SMBaseFeedViewModel<OrderSystemItemViewModel>, IPageParameter<Guid>
    {
        [Inject] public ISystemsManager SystemsManager { get; set; } = null!;
        [Inject] public IActionSheetService ActionSheetService { get; set; } = null!;
        [Inject] public IWorkOrderManager WorkOrderManager { get; set; } = null!;

        public OrderDocumentSystemPickerViewModel()
        {
            LongPressCommand =
                new AsyncRelayCommand<OrderSystemItemViewModel>(TryLinkSystemAsync);
            // Reloads whenever a refresh message arrives; Execute is not awaited.
            BusManager.Subscribe<RefreshSystemsMessage>(this,
                _ => LoadDataCommand.Execute(null));
        }

        public IAsyncRelayCommand<OrderSystemItemViewModel> LongPressCommand { get; }

        public string Title { get; private set; } = null!;
        public string HintMessage => AppStrings.DocumentLinkSystemHint;
        public string NoSystemsTitle => AppStrings.NoSystemsTitle;
        public string NoSystemsDescription => AppStrings.NoSystemsInOrderDescription;
        public Guid Param { get; set; }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadDataCommand.ExecuteAsync(null);
        }

        protected override async Task LoadDataAsync(CancellationToken cancellationToken)
        {
            await base.LoadDataAsync(cancellationToken);
            // Param must be set before loading, because both the order lookup and the systems
            // query use it.
            var quote = (await WorkOrderManager.GetWorkOrderAsync(Param));
            var orderOrQuoteName = quote.IsQuote
                ? AppStrings.Quote
                : AppStrings.Order;
            Title = $"{orderOrQuoteName} {AppStrings.Systems}";
            OnPropertyChanged(nameof(Title));
            var systems = await SystemsManager.GetOrderSystems(Param);
            ItemsCollection.ReplaceWith(systems.Select(system =>
            {
                return new OrderSystemItemViewModel(system);
            }));
        }

        private async Task TryLinkSystemAsync(OrderSystemItemViewModel viewModel)
        {
            // The sheet names the system by its type description, and a dismissed sheet has no
            // result, which cancels the link.
            var confirmResult = await ActionSheetService.ShowOrderDocumentSystemLinkActionSheetAsync(viewModel.SystemEntity.TypeDesc);
            if (!confirmResult.HasResult) return;
            // The link is only announced, and this page navigates back right after publishing.
            BusManager.Publish(new OrderDocumentSystemLinkedMessage(this, viewModel.SystemEntity.Id));
            GoBack();
        }
    }
}
