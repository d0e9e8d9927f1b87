/*
 * Presents one signature in the order signatures list with its type, its signer and its date and
 * time in local time. Selecting it opens a preview of the signature image, which is loaded on
 * demand through the signatures manager by order id and signature id.
 */
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Extensions;
using Veltenex.Mobile.Core.Managers.Signature;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Signatures;

public class SignatureItemViewModel : SMFeedItemViewModel
{
    private readonly Signature Entity;
    private readonly Guid OrderId;

    [Inject]
    public ISignaturePreviewService SignaturePreviewService { get; set; }

    [Inject]
    public ISignaturesManager SignaturesManager { get; set; }

    [Inject]
    public RunWithConnectivityVeltenex RunWithConnectivity { get; set; }

    public SignatureItemViewModel(Guid param, Signature entity)
    {
        OrderId = param;
        Entity = entity;

        Title = entity.SigDesc;
        Author = AppStrings.SignedBy + " " + entity.Signer;
        Description = entity.Date.ToLocalTime().ToString(Constants.DateFormatShortAndTimeAmPm);

        // Services are injected here because the item is created with new rather than resolved
        // from the container; they stay null until this line runs.
        TinyIoCContainer.Current.BuildUp(this);
    }

    public string Title { get; }
    public string Author { get; }
    public string Description { get; }

    private async Task ShowPreview()
    {
        var image = await RunWithConnectivity.RunWithGifLoadingAnimation(() => SignaturesManager.LoadSignature(OrderId, Entity.Id));

        SignaturePreviewService.PreviewSignature(Author, Description, image);
    }

    protected override async Task SelectAsync()
    {
        await ShowPreview();
    }
}
