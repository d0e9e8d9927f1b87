/*
 * Drives the documents page of one order. It lists the order's documents as item view models,
 * previews loaded files when selected, and offers four ways to add a file: photo, video, file
 * picker and gallery. Each add path goes through PerformSafeCreationFlow, which prepares the file
 * for editing, compresses it, stores it in the temp directory and opens the edit page. A long
 * press depends on item state: NotLoaded offers a download and Loaded offers edit or delete. Bus
 * messages connect the parts: item failures show a banner, refresh messages reload the list and
 * edit requests navigate to the edit page.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.InAppNotification;
using Veltenex.Mobile.Core.Managers.Document;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.ActionSheet.Enums;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Documents.Messages;
using TinyIoC;
using ILogger = Mobile.Core.Utilities.ILogger;

namespace Veltenex.Mobile.Core.ViewModels.Order.Documents;

public class
    OrderDocumentsViewModel : BaseOrderHeaderFeedViewModel<OrderDocumentItemViewModel>
{
    [Inject] public ICoreFileInfoService FileInfoService { get; set; } = null!;
    [Inject] public ILogger Logger { get; set; } = null!;
    [Inject] public IDialog Dialog { get; set; } = null!;
    [Inject] public IDocumentsFacade DocumentsFacade { get; set; } = null!;
    [Inject] public ICoreMediaPicker SmMediaPicker { get; set; } = null!;
    [Inject] public IActionSheetService ActionSheetService { get; set; } = null!;
    [Inject] public FileCompressor FileCompressor { get; set; } = null!;

    public OrderDocumentsViewModel()
    {
        Title = AppStrings.Documents;
        TakePhotoCommand = new AsyncRelayCommand(TakePhotoAsync);
        TakeVideoCommand = new AsyncRelayCommand(CaptureVideoAsync);
        PickFileFromGalleryCommand = new AsyncRelayCommand(PickFileFromGalleryAsync);
        PickFileCommand = new AsyncRelayCommand(PickFileAsync);
        LongPressCommand = new AsyncRelayCommand<OrderDocumentItemViewModel>(ModifyDocumentAsync);
        BusManager.Subscribe<OrderDocumentFailedMessage>(this, ShowFailedLoadBanner);
        BusManager.Subscribe<OrderDocumentsRefreshMessage>(this,
            _ => LoadDataCommand.Execute(null));
        // Edit requests for existing documents return through the bus; RequestEdit publishes this
        // message instead of navigating directly.
        BusManager.Subscribe<OrderDocumentEditRequestedMessage>(this, m =>
        {
            NavigateTo(m.Parameter, NavigationRoutes.OrderDocumentEdit);
        });
    }

    public IAsyncRelayCommand<OrderDocumentItemViewModel> LongPressCommand { get; }
    public IAsyncRelayCommand TakePhotoCommand { get; }
    public IAsyncRelayCommand TakeVideoCommand { get; }
    public IAsyncRelayCommand PickFileFromGalleryCommand { get; }
    public IAsyncRelayCommand PickFileCommand { get; }
    public string TakePhotoButtonText => AppStrings.TakePhoto;
    public string CaptureVideoButtonText => AppStrings.CaptureVideo;
    public string PickFileButtonText => AppStrings.UploadFile;
    public string OpenGalleryButtonText => AppStrings.OpenGallery;

    public override string EmptyViewTitle => AppStrings.NoDocumentsTitle;
    public override string EmptyViewDescription => AppStrings.NoDocumentsDescription;
    public override OrderActionType PageActionType => OrderActionType.Documents;

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        OnPropertyChanged(nameof(EmptyViewDescription));
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);
        var documents = await DocumentsFacade.GetOrderDocuments(Param.OrderId);
        // Old items are copied out before the replacement and disposed after it, so each releases
        // its FileStateChanged subscription.
        var previousItems = ItemsCollection.ToList();
        ItemsCollection.ReplaceWith(documents.Select(document => new OrderDocumentItemViewModel(document)));
        previousItems.ForEach(el => el.Dispose());
        OnPropertyChanged(nameof(LoadDataAsync));
    }

    protected override async Task OnItemSelectedAsync(OrderDocumentItemViewModel item)
    {
        await base.OnItemSelectedAsync(item);
        // Only Loaded items with a local path are previewed; other selections get only the base
        // handling.
        if (item.State == DocumentLoadingState.Loaded && !string.IsNullOrEmpty(item.LocalFilePath))
        {
            await FileInfoService.TryPreviewFile(item.LocalFilePath);
        }
    }

    private void ShowFailedLoadBanner(OrderDocumentFailedMessage obj)
    {
        // The message content is ignored, and every failure shows the same download error banner.
        InAppNotificationService.SetInAppNotificationError(AppStrings.FileDownloadFailedError, ErrorBannerContainerIdentifier);
    }

    /// <summary>
    /// Captured photos and videos pass keepOriginalName false, while picked files and gallery items
    /// keep their original names.
    /// </summary>
    private Task TakePhotoAsync()
    {
        return PerformSafeCreationFlow(async () =>
        {
            // A denied permission returns null, which PerformSafeCreationFlow treats as cancelled.
            if (!await SMPermissionService.RunPhotoPermissionFlow()) return null;
            return await SmMediaPicker.CapturePhotoAsync();
        }, keepOriginalName: false);
    }

    private Task CaptureVideoAsync()
    {
        return PerformSafeCreationFlow(async () =>
        {
            if (!await SMPermissionService.RunVideoPermissionFlow(ErrorBannerContainerIdentifier)) return null;
            return await SmMediaPicker.CaptureVideoAsync();
        }, keepOriginalName: false);
    }

    private Task PickFileAsync()
    {
        // The file picker runs no permission flow and uses the default keepOriginalName of true.
        return PerformSafeCreationFlow(() => SmMediaPicker.PickFileAsync());
    }

    private Task PickFileFromGalleryAsync()
    {
        return PerformSafeCreationFlow(async () =>
        {
            if (!await SMPermissionService.RunGalleryPermissionFlow()) return null;
            return await SmMediaPicker.PickFromGalleryAsync();
        }, keepOriginalName: true);
    }

    /// <summary>
    /// Moves on to editing only for a non-null result, because null means cancelled or denied. Any
    /// exception from picking, preparing, compressing or navigating is logged by type and not
    /// rethrown.
    /// </summary>
    private async Task PerformSafeCreationFlow(Func<Task<CoreFileResult?>> fileOperation, bool keepOriginalName = true)
    {
        try
        {
            var fileResult = await fileOperation();

            if (fileResult == null)
            {
                return;
            }

            await EditAttachedFile(fileResult, keepOriginalName);
        }
        catch (Microsoft.Maui.ApplicationModel.FeatureNotSupportedException fEx)
        {
            Logger.Error($"Feature unsupported error during file operation: {fEx.Message}");
        }
        catch (Microsoft.Maui.ApplicationModel.PermissionException pEx)
        {
            Logger.Error($"Permission error during file operation: {pEx.Message}");
        }
        catch (Exception ex)
        {
            Logger.Error($"Error during file operation: {ex.Message}");
        }
    }
    
    private async Task EditAttachedFile(CoreFileResult fileResult, bool keepOriginalName)
    {
        //create temporary file and than open images view
        var newFilePath = await DocumentsFacade.PrepareDocumentForEditing(Param.OrderId, fileResult, keepOriginalName);

        await Task.Delay(500);

        // Compression runs behind a loading animation, and a null or empty result stops the flow
        // with a toast and no navigation.
        var compressedFile = await RunWithConnectivity.RunWithGifLoadingAnimation(() => FileCompressor.CompressFile(newFilePath),
            $"{AppStrings.CompressingFile}...");

        if (compressedFile is null || compressedFile.Length == 0)
        {
            Toast.ShowToast(AppStrings.WeAreUnableToUploadVideoCurrentFormat, CoreToastLength.Long);
            return;
        }

        // The compressed data takes the prepared file's name, e.g. "/tmp/a/photo_1.jpg" gives
        // "photo_1.jpg". The returned path is what the edit page receives.
        var tempFilePath = await DocumentsFacade.ReplaceFileInTempDirectory(compressedFile, Path.GetFileName(newFilePath));

        var param = OrderDocumentEditParameter.ForNewDocument(Param.OrderId, tempFilePath);
        
        NavigateTo(param, NavigationRoutes.OrderDocumentEdit);
    }

    private async Task ModifyDocumentAsync(OrderDocumentItemViewModel orderDocumentItemViewModel)
    {
        // Items in any other state, such as Loading, get no action sheet.
        switch (orderDocumentItemViewModel.State)
        {
            case DocumentLoadingState.NotLoaded:
                await ShowDownloadDialogAsync(orderDocumentItemViewModel);
                return;
            case DocumentLoadingState.Loaded:
                await ShowEditDialogAsync(orderDocumentItemViewModel);
                break;
        }
    }

    private async Task ShowEditDialogAsync(OrderDocumentItemViewModel orderDocumentItemViewModel)
    {
        // For historical orders the edit and delete sheet never opens.
        if (IsHistorical) return;
        var actionTypeResult = await ActionSheetService.ShowModifyDocumentActionSheetAsync();
        // A dismissed sheet yields no value and ends here.
        if (!actionTypeResult.TryGetValue(out var actionType)) return;
        switch (actionType)
        {
            case OrderDocumentActionType.Edit:
                RequestEdit(orderDocumentItemViewModel.DocumentInfo);
                break;
            case OrderDocumentActionType.Delete:
                TryDeleteFile(orderDocumentItemViewModel);
                break;
        }
    }

    /// <summary>
    /// Only hands callbacks to the dialog; deletion runs if the user confirms, and cancel does
    /// nothing.
    /// </summary>
    private void TryDeleteFile(OrderDocumentItemViewModel orderDocumentItemViewModel)
    {
        Dialog.WithDestructiveAction(AppStrings.Delete, AppStrings.DeleteFileWarning,
            () => DeleteFileAsync(orderDocumentItemViewModel.DocumentInfo), () => Task.CompletedTask,
            AppStrings.Delete, AppStrings.CancelButtonTitle);
    }

    private async Task DeleteFileAsync(DocumentInfo documentInfo)
    {
        // After deleting, a refresh message is published, and this view model's own subscription
        // reloads the list.
        await DocumentsFacade.DeleteDocument(Param.OrderId, documentInfo);
        BusManager.Publish(new OrderDocumentsRefreshMessage(this));
    }

    private void RequestEdit(DocumentInfo documentInfo)
    {
        // This path is reached only for Loaded items, and the null-forgiving LocalFilePath relies
        // on that.
        BusManager.Publish(new OrderDocumentEditRequestedMessage(this,
            OrderDocumentEditParameter.ForExistingDocument(Param.OrderId, documentInfo.Name, documentInfo.LocalFilePath!)));
    }

    private async Task ShowDownloadDialogAsync(OrderDocumentItemViewModel orderDocumentItemViewModel)
    {
        var actionTypeResult =
            await ActionSheetService.ShowDownloadDocumentActionSheetAsync();
        if (!actionTypeResult.TryGetValue(out var actionType)) return;
        // The download goes through the item's own command, which ignores it unless the item is
        // still NotLoaded.
        if (actionType == OrderDocumentActionType.Download)
            await orderDocumentItemViewModel.DownloadDocumentCommand.ExecuteAsync(null);
    }


    protected override void Dispose(bool isDisposing)
    {
        base.Dispose(isDisposing);
        if (isDisposing)
        {
            // The remaining items are disposed with the page, which ends their facade
            // subscriptions.
            ItemsCollection.ForEach(el => el.Dispose());
        }
    }
}
