/*
 * Shows a downloaded order document image and lets the user choose it. Param supplies the local
 * path and the extension. Loading sets the title from the extension and then exposes the path.
 * Choosing publishes an OrderFormDocumentSelectedMessage with that path for bus subscribers.
 */
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Forms.Common;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Document;
using Veltenex.Mobile.Core.Managers.Form;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using System;
using System.Threading;
using System.Threading.Tasks;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Forms.DocumentsPicker;

public class OrderFormImagePreviewViewModel : SMBasePageViewModel, IPageParameter<OrderFormDocumentPreviewParameter>
{
    public OrderFormImagePreviewViewModel()
    {
        SelectImageCommand = new RelayCommand(SelectImage);
    }

    public OrderFormDocumentPreviewParameter Param { get; set; }

    public string Title { get; private set; }

    public string FilePath { get; private set; }

    public string SelectImageButtonText => AppStrings.SelectImage;

    public IRelayCommand SelectImageCommand { get; }

    #region Page Life Cycle

    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadDataCommand.ExecuteAsync(CancellationToken.None);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        FilePath = Param.FileLocalPath;
        // Leading and trailing dots are stripped and the text is upper-cased, so ".jpg" becomes
        // "JPG". A null Extension throws here.
        var fileExtension = Param.Extension.Trim('.').ToUpper();
        Title = string.Format(FormsManagerStrings.ImagePreviewTitlePattern, fileExtension);
        OnPropertyChanged(nameof(Title));
        // The path change is announced 100 ms after the title. If cancellation happens during the
        // delay, it throws, and FilePath stays set but unannounced.
        await Task.Delay(100, cancellationToken);
        OnPropertyChanged(nameof(FilePath));
    }

    #endregion

    #region Private Methods

    private void SelectImage()
    {
        BusManager.Publish(new OrderFormDocumentSelectedMessage(this, FilePath));
    }

    #endregion
}
