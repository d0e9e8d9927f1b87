/*
 * Drives the order signatures page. Initialization reads the work order's full address for the
 * kebab menu title, then loads the order's signatures into the feed. A new signature starts with a
 * radio-button dialog listing the signature types, and the chosen type is passed with the order id
 * to the create-signature page. Any RefreshSignaturesMessage on the bus reloads the list.
 */
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Bus;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Signature;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using Veltenex.Mobile.Core.ViewModels.Order.Signatures;
using System.Threading;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Signatures;

public class OrderSignaturesViewModel : BaseOrderHeaderFeedViewModel<SignatureItemViewModel>
{
    private string Location;

    [Inject]
    public ISignaturesManager SignaturesManager { get; set; }

    public OrderSignaturesViewModel()
    {
        Title = AppStrings.Signatures;

        CreateNewSignatureCommand = new AsyncRelayCommand(CreateNewSignature);

        // Execute starts the reload without awaiting it, unlike the awaited ExecuteAsync in
        // InitializeAsync.
        BusManager.Subscribe<RefreshSignaturesMessage>(this, _ => LoadDataCommand.Execute(null));
    }

    public IAsyncRelayCommand CreateNewSignatureCommand { get; }

    protected override string GetKebabMenuTitle()
    {
        return Location;
    }

    public override OrderActionType PageActionType => OrderActionType.Signatures;

    public override string EmptyViewTitle => AppStrings.NoSignaturesTitle;

    /// <summary>
    /// Completed or historical orders show an empty description; LoadDataAsync raises this property
    /// again on each load so the view shows the current order state.
    /// </summary>
    public override string EmptyViewDescription =>
        !IsOrderCompleted && !IsHistorical ?
        AppStrings.NoSignaturesDescription : string.Empty;

    public async override Task InitializeAsync()
    {
        await base.InitializeAsync();
        var workOrder = await WorkOrderManager.GetWorkOrderAsync(Param.OrderId);
        // GetKebabMenuTitle returns this value, which is null until this line runs.
        Location = workOrder.Address.GetFullAddress();
        await LoadDataCommand.ExecuteAsync(null);
    }

    protected override async Task LoadDataAsync(CancellationToken cancellationToken)
    {
        await base.LoadDataAsync(cancellationToken);

        OnPropertyChanged(nameof(EmptyViewDescription));

        var signatures = await SignaturesManager.GetOrderSignatures(Param.OrderId);

        ItemsCollection.ReplaceWith(signatures.Select(signature => new SignatureItemViewModel(Param.OrderId, signature)));

        OnPropertyChanged(nameof(LoadDataAsync));
    }

    private async Task CreateNewSignature()
    {
        var signatureTypes = await SignaturesManager.GetSignatureTypes();

        // Index 0 is preselected, and the options are the type descriptions in the same order as
        // signatureTypes, so the returned index maps straight back to a type.
        var result = await RadioButtonDialog.ShowRadioButtonDialog(AppStrings.SignatureType,
                AppStrings.OkButtonTitle,
                AppStrings.CancelButtonTitle, 0, true,
                [.. signatureTypes
                    .Select(el => el.SigDesc)]
                );

        // When the dialog returns no value, no page is opened.
        if (result.TryGetValue(out int index))
        {
            var type = signatureTypes[index];
            this.NavigateTo(new CreateSignatureParameter(Param.OrderId, type), NavigationRoutes.OrderSignaturesCreate);
        }
    }
}
