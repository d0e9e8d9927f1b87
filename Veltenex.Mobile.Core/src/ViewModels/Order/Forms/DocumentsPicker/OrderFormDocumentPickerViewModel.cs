/*
 * Lists an order's documents so the user can pick one for a form, and only image documents can be
 * previewed. Param holds the order id. Loading fetches the work order for its number, then the
 * document list, and rebuilds the items. Tapping a loaded item that has a local file, or
 * long-pressing a loaded item, opens the image preview; long-pressing an item that is not loaded
 * offers a download through an action sheet. Document failure messages on the bus raise an error
 * banner, and disposal disposes each current item.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Documents;
using Veltenex.Mobile.Core.ViewModels.Order.Documents.Messages;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using TinyIoC;
using Veltenex.Mobile.Core.Managers.Document;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Mobile.Core.Utilities.InAppNotification;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Mobile.Core.Utilities;

namespace Veltenex.Mobile.Core.ViewModels.Order.Forms.DocumentsPicker;

public class OrderFormDocumentPickerViewModel : SMBaseFeedViewModel<OrderFormDocumentPickerItemViewModel>, IPageParameter<Guid>
{
    #region Properties

    [Inject]
    public IDocumentsFacade DocumentsFacade { get; set; }

    [Inject]
    public IInAppNotificationService InAppNotificationService { get; set; }

    [Inject]
    public IActionSheetService ActionSheetService { get; set; }

    [Inject]
    public IWorkOrderManager WorkOrderManager { get; set; }

    /// <summary>
    /// This is the order id set by navigation. It must be set before InitializeAsync, because
    /// LoadDataAsync reads it for both the work order and the documents.
    /// </summary>
    public Guid Param { get; set; }

    public string Title { get; }

    public string OrderNumber { get; private set; }

    public IAsyncRelayCommand<OrderFormDocumentPickerItemViewModel> LongPressCommand { get; }

    public string FileTypeHint => FormsManagerStrings.DocumentPickerHint;

    public string NoDocumentsTitle => AppStrings.NoDocumentsTitle;

    /// <summary>
    /// The view sets this so the failure banner appears in that view's container.
    /// </summary>
    public int ErrorBannerContainerIdentifier { private get; set; }

    #endregion

    #region Constructors

    public OrderFormDocumentPickerViewModel()
    {
        Title = AppStrings.Documents;

        LongPressCommand = new AsyncRelayCommand<OrderFormDocumentPickerItemViewModel>(ModifyDocumentAsync);

        // Subscribing at construction means any OrderDocumentFailedMessage published while this
        // view model lives shows the error banner. The message content is not read.
        BusManager.Subscribe<OrderDocumentFailedMessage>(this, ShowFailedLoadBanner);
    }

    #endregion

    #region Page Life Cycle

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        // The work order is fetched only for its number, and this finishes before the document
        // list is requested.
        var orderResponse = await WorkOrderManager.GetWorkOrderAsync(Param);
        OrderNumber = orderResponse.GetOrderNo();
        OnPropertyChanged(nameof(OrderNumber));

        var orderDocumentsInfo = await DocumentsFacade.GetOrderDocuments(Param);

        // Each load builds new item view models from the document infos and replaces the whole
        // collection instead of updating it.
        ItemsCollection.ReplaceWith(orderDocumentsInfo
            .Select((document) => new OrderFormDocumentPickerItemViewModel(document)));
    }

    protected override async Task OnItemSelectedAsync(OrderFormDocumentPickerItemViewModel item)
    {
        await base.OnItemSelectedAsync(item);
        // A tap previews only documents that already have a local file. A tap on an item that is
        // not loaded does nothing; downloading is reached through the long press.
        if (item.State == DocumentLoadingState.Loaded && !string.IsNullOrEmpty(item.LocalFilePath))
        {
            OpenDocumentPreview(item);
        }
    }

    private void OpenDocumentPreview(OrderFormDocumentPickerItemViewModel item)
    {
        // This guard is repeated because the long-press path arrives here without the tap's
        // checks. Non-image and not-loaded items return without navigating.
        if (item.DocumentType != CoreMediaDocumentType.Image
            || item.State != DocumentLoadingState.Loaded)
        {
            return;
        }

        // The extension is passed along so the preview page can build its title from it.
        var imagePreviewParameter = new OrderFormDocumentPreviewParameter(
            Param,
            item.Name,
            item.LocalFilePath,
            item.DocumentInfo.Extension
        );

        this.NavigateTo(imagePreviewParameter, NavigationRoutes.OrderFormsDocumentPreview);
    }

    #endregion

    #region Events

    private void ShowFailedLoadBanner(OrderDocumentFailedMessage obj)
    {
        InAppNotificationService.SetInAppNotificationError(
            AppStrings.FileDownloadFailedError,
            ErrorBannerContainerIdentifier);
    }

    #endregion

    #region Private Methods

    private async Task ModifyDocumentAsync(OrderFormDocumentPickerItemViewModel orderDocumentItemViewModel)
    {
        // Any state other than NotLoaded or Loaded falls through with no action.
        switch (orderDocumentItemViewModel.State)
        {
            case DocumentLoadingState.NotLoaded:
                await ShowDownloadDialogAsync(orderDocumentItemViewModel);
                break;

            case DocumentLoadingState.Loaded:
                OpenDocumentPreview(orderDocumentItemViewModel);
                break;
        }
    }

    private async Task ShowDownloadDialogAsync(OrderFormDocumentPickerItemViewModel orderDocumentItemViewModel)
    {
        var result = await ActionSheetService.ShowDownloadDocumentActionSheetAsync();
        // Dismissing the action sheet yields no value, and nothing happens.
        if (!result.TryGetValue(out var actionType))
        {
            return;
        }

        // Only Download is handled, and the item's own command performs it; any other action
        // chosen is ignored.
        switch (actionType)
        {
            case OrderDocumentActionType.Download:
                await orderDocumentItemViewModel.DownloadDocumentCommand.ExecuteAsync(null);
                break;
        }
    }

    #endregion

    #region Overrides

    protected override void Dispose(bool isDisposing)
    {
        base.Dispose(isDisposing);
        if (isDisposing)
        {
            // Items are disposed only on explicit disposal, after the base disposal has run.
            ItemsCollection.ForEach(el => el.Dispose());
        }
    }

    #endregion
}
