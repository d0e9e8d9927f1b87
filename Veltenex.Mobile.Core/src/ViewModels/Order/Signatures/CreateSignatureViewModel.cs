/*
 * Drives the page that captures a new signature for an order. The page parameter supplies the
 * order id and signature type, and InitializeAsync turns these into the type caption and
 * disclaimer. The view pushes drawn image bytes and stroke points in through UpdateImageData or
 * ClearImageData, and the user types an author name. Saving is allowed only when both a name and
 * non-empty image bytes exist. The save passes everything to the signatures manager, leaves the
 * page and broadcasts a refresh message. Backing out with any unsaved input first asks the user to
 * confirm.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Managers.Signature;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Signatures;

public class CreateSignatureViewModel : SMBasePageViewModel, IPageParameter<CreateSignatureParameter>
{
    public const int AuthorMaxChar = 40;
    private byte[] signature;
    private string authorName;
    private Point[] signaturePoints;
    private bool clearButtonVisible;

    [Inject] public IDialog Dialog { get; set; }
    [Inject] public ISignaturesManager SignaturesManager { get; set; }

    public CreateSignatureViewModel()
    {
        // The command asks CanSaveChanges again whenever a name or image update calls
        // NotifyCanExecuteChanged.
        SaveButtonCommand = new AsyncRelayCommand(SaveChangesAsync,
            canExecute: CanSaveChanges
        );
    }
    
    public CreateSignatureParameter Param { get; set; }

    public string Title => AppStrings.NewSignature;
    public string SaveButtonTitle => AppStrings.SaveTitle;
    public string ClearTitle => AppStrings.ClearTitle;
    public string TextFieldTitle => AppStrings.SignedBy + "*";
    public string TextFieldPlaceholder => AppStrings.TypeYourNamePlaceholder;
    public string DrawHint => AppStrings.DrawYourSignatureHint;
    public string SelectedType { get; private set; }

    public string AuthorName
    {
        get => authorName;
        set
        {
            // The save button is re-evaluated only when the stored name actually changed.
            if (SetProperty(ref authorName, value))
            {
                SaveButtonCommand.NotifyCanExecuteChanged();
            }
        }
    }

    /// <summary>
    /// Points and image bytes are stored together so that the save receives a matching pair. The
    /// clear button shows only for non-empty bytes, so a null or zero-length array hides it.
    /// </summary>
    public void UpdateImageData(byte[] imageData, Point[] points)
    {
        signaturePoints = points;
        signature = imageData;
        ClearButtonVisible = signature is { Length: > 0 };
        SaveButtonCommand.NotifyCanExecuteChanged();
    }
    
    public void ClearImageData()
    {
        // Empty arrays rather than null leave the signature with no bytes, so CanSaveChanges and
        // HasUnsavedChanges both treat it as blank.
        signaturePoints = [];
        signature = [];
        ClearButtonVisible = true;
        SaveButtonCommand.NotifyCanExecuteChanged();
    }

    public bool ClearButtonVisible
    {
        get => clearButtonVisible;
        private set => SetProperty(ref clearButtonVisible, value);
    }

    public string Disclaimer { get; set; }
    
    public IAsyncRelayCommand SaveButtonCommand { get; }
    
    /// <summary>
    /// Param must be assigned before this runs, because both captions are read from its
    /// SelectedType.
    /// </summary>
    public override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        SelectedType = Param.SelectedType.SigDesc;
        ClearButtonVisible = false;

        OnPropertyChanged(nameof(SelectedType));

        // A missing message becomes an empty string, so the bound disclaimer is never null.
        Disclaimer = Param.SelectedType.Msg ?? string.Empty;
        
        OnPropertyChanged(nameof(Disclaimer));
    }

    protected override void GoBack()
    {
        if (HasUnsavedChanges())
        {
            // The right button leaves through the base navigation, which skips this check. The
            // left button only closes the dialog and keeps the input.
            Dialog.WithDestructiveAction(
                title: AppStrings.UnsavedChanges,
                message: AppStrings.LeaveMessage,
                rightActionOnTap: () =>
                {
                    base.GoBack();
                    return Task.CompletedTask;
                },
                leftActionOnTap: () => Task.CompletedTask,
                rightButtonText: AppStrings.Leave,
                leftButtonText: AppStrings.CancelButtonTitle);

            return;
        }

        base.GoBack();
    }
    
    private bool HasUnsavedChanges()
    {
        // Either a non-whitespace name or any image bytes counts as unsaved. A name of only
        // spaces, with no drawing, leaves without a prompt.
        return !string.IsNullOrWhiteSpace(AuthorName)
               || (signature is { Length: > 0 });
    }

    private async Task SaveChangesAsync()
    {
        await SignaturesManager.SaveNewSignature(
            Param.OrderId, 
            Param.SelectedType, 
            AuthorName, 
            signature, 
            signaturePoints);
        
        // The base GoBack is called directly, because the override would still see the name and
        // signature and show the unsaved-changes prompt after a successful save.
        base.GoBack();
        this.BusManager.Publish(new RefreshSignaturesMessage(this));
    }

    private bool CanSaveChanges()
    {
        // A null signature gives a null length, which compares as not greater than zero, so saving
        // stays disabled.
        return !string.IsNullOrWhiteSpace(AuthorName) && signature?.Length > 0;
    }
}
