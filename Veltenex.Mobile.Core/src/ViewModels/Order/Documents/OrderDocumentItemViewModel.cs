/*
 * Shows one order document as a feed item by copying a DocumentInfo into bindable name,
 * description, type, state and local path. It subscribes to the documents facade's file-state
 * event. When an event matches its order and file name, it fetches the document again and rebuilds
 * itself, publishing a failure message first if the event reports an error. The download command
 * starts loading only from NotLoaded and returns to NotLoaded with a failure message if the start
 * throws. Dispose ends the subscription, so owners must call it when they drop the item.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Bus;
using Mobile.Core.Mvvm.Common.Extensions;
using Mobile.Core.Mvvm.Common.WeakSubscription;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Managers.Document;
using Veltenex.Mobile.Core.Managers.Document.FileSystem;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Documents.Messages;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Documents;

public class OrderDocumentItemViewModel : SMFeedItemViewModel, IDisposable
{
    private readonly WeakEventSubscription<IDocumentsFacade, DocumentStateChangedEventArgs>?
        token;

    public OrderDocumentItemViewModel(DocumentInfo documentInfo)
    {
        DownloadDocumentCommand = new AsyncRelayCommand(DownloadDocumentAsync);
        // BuildUp fills the [Inject] properties from the container, and it must run before the
        // subscription below, which dereferences DocumentsFacade.
        TinyIoCContainer.Current.BuildUp(this);
        InitWithEntity(documentInfo);
        // The returned subscription is kept in token so Dispose can end it.
        token = DocumentsFacade.WeakSubscribe<IDocumentsFacade, DocumentStateChangedEventArgs>(nameof(DocumentsFacade.FileStateChanged),
            OrderDocumentsManagerOnStateChanged);
    }

    private Guid OrderId => DocumentInfo.OrderId;
    public bool IsAvailable { get; set; } = true;
    public DocumentInfo DocumentInfo { get; private set; } = null!;

    [Inject]
    public ILogger? Logger { get; set; }

    [Inject]
    public IDocumentsFacade? DocumentsFacade { get; set; }

    [Inject]
    public BusManager? BusManager { get; set; }

    public IAsyncRelayCommand DownloadDocumentCommand { get; }
    public string Name { get; set; } = null!;
    public string Description { get; set; } = null!;
    public DocumentLoadingState State { get; set; }
    public string? LocalFilePath { get; set; }
    public CoreMediaDocumentType DocumentType { get; set; }

    protected virtual void InitWithEntity(DocumentInfo documentInfo)
    {
        DocumentInfo = documentInfo;
        Name = documentInfo.Name;
        // One call yields both the document type and a translated type label; the description
        // joins date, size and that label with commas.
        var documentType = documentInfo.Extension.GetFileDocumentTypeByExtension(out var translatedFileType);
        Description =
            $"{documentInfo.DateTimeCreated.ToString(Constants.DateNoYearFormat)}, {documentInfo.Size}, {translatedFileType}";
        DocumentType = documentType;
        State = documentInfo.State;
        LocalFilePath = documentInfo.LocalFilePath;
        OnPropertyChanged(nameof(DocumentInfo));
        OnPropertyChanged(nameof(Name));
        OnPropertyChanged(nameof(Description));
        OnPropertyChanged(nameof(DocumentType));
        OnPropertyChanged(nameof(State));
    }

    private async void OrderDocumentsManagerOnStateChanged(object? sender,
        DocumentStateChangedEventArgs e)
    {
        // Events for other orders or other file names are ignored, and names are compared without
        // case, so "Plan.PDF" matches "plan.pdf".
        if (e.OrderId != OrderId || !e.FileName.Equals(DocumentInfo.Name, StringComparison.InvariantCultureIgnoreCase)) return;
        // On error the failure message goes out, but the refresh below still runs, so the shown
        // state comes from the facade.
        if (e.HasError)
        {
            BusManager!.Publish(new OrderDocumentFailedMessage(this));
        }
        // Nothing awaits this async void handler, so exceptions are caught here; a failed refresh
        // is only logged and the previous values stay.
        try
        {
            InitWithEntity(await DocumentsFacade!.GetOrderDocument(OrderId, e.FileName));
        }
        catch (Exception ex)
        {
            Logger!.Warn($"File with name {e.FileName} and order id: {OrderId} failed to refresh: {ex.Message}");
        }
    }

    private async Task DownloadDocumentAsync()
    {
        // Taps while Loading or Loaded do nothing, so one download cannot be started twice.
        if (State != DocumentLoadingState.NotLoaded) return;
        State = DocumentLoadingState.Loading;
        OnPropertyChanged(nameof(State));
        try
        {
            // This only starts the load, and later state changes reach this item through the
            // FileStateChanged handler.
            await DocumentsFacade!.StartLoadingDocument(OrderId, DocumentInfo.Name);
        }
        catch (Exception ex)
        {
            Logger!.Warn($"File with name {DocumentInfo.Name} and order id: {OrderId}  failed to load: {ex.Message}");
            BusManager!.Publish(new OrderDocumentFailedMessage(this));
            State = DocumentLoadingState.NotLoaded;
            OnPropertyChanged(nameof(State));
        }
    }

    public void Dispose()
    {
        token?.Dispose();
    }
}
