/*
 * A bus message published when the user chooses a previewed image, carrying the local path of that
 * file.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.ViewModels.Order.Forms.DocumentsPicker;

public class OrderFormDocumentSelectedMessage : TinyMessageBase
{
    public string FileLocalPath { get; }

    public OrderFormDocumentSelectedMessage(object sender, string fileLocalPath) : base(sender)
    {
        FileLocalPath = fileLocalPath;
    }
}
