/*
 * Tells listeners which order's file changed state and whether the change came from a failed
 * download.
 */
using System;

namespace Veltenex.Mobile.Core.Managers.Document.FileSystem
{
  public class DocumentStateChangedEventArgs: EventArgs
  {
    public Guid OrderId { get; }
    
    public string FileName { get; }

    public bool HasError { get; set; }

    public DocumentStateChangedEventArgs(Guid orderId, string fileName, bool hasError)
    {
      OrderId = orderId;
      FileName = fileName;
      HasError = hasError;
    }
  }
}
