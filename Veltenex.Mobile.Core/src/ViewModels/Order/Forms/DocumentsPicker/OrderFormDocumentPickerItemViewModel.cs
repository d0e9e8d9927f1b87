/*
 * Marks a document in the form document picker as available only when it is an image. The flag is
 * recomputed each time the base class initializes the item from a document.
 */
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Managers.Document;
using Veltenex.Mobile.Core.ViewModels.Order.Documents;

namespace Veltenex.Mobile.Core.ViewModels.Order.Forms.DocumentsPicker;

public class OrderFormDocumentPickerItemViewModel : OrderDocumentItemViewModel
{
    public OrderFormDocumentPickerItemViewModel(DocumentInfo documentInfo) : base(documentInfo)
    {
    }

    protected override void InitWithEntity(DocumentInfo documentInfo)
    {
        base.InitWithEntity(documentInfo);
        // Any type other than Image leaves IsAvailable false. The change is announced so bound
        // views refresh.
        IsAvailable = DocumentType == CoreMediaDocumentType.Image;
        OnPropertyChanged(nameof(IsAvailable));
    }
}
