/*
 * Bus message published when check scanning ends with the scanning session reset.
 */
using Mobile.Core.Bus;

namespace Veltenex.Mobile.Core.Managers.CheckScanner
{
    public class CheckScanningFinishedMessage : TinyMessageBase
    {
        public CheckScanningFinishedMessage(object sender) : base(sender)
        {
            
        }
    }
}
