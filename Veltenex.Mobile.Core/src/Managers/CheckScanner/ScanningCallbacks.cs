/*
 * Routes scanner outcomes to the facade and the message bus. A successful scan result is submitted
 * as a payment. Closing after success resets the session and announces a successful order payment.
 * Closing after an error resets the session and announces the end of scanning only when the error
 * asks for a session restart.
 */
using System.Threading.Tasks;
using Mobile.Core.Bus;
using Mobile.Core.CheckScanner.Common.FTNI;
using Veltenex.Mobile.Core.ViewModels.Order.Payment.Bus;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.CheckScanner
{
    public class ScanningCallbacks : SMBaseManager
    {
        [Inject] public BusManager BusManager { get; set; }
        [Inject] public ICheckScannerFacade CheckScannerFacade { get; set; }
     
        public async Task NotifySuccessfulResponse(CheckProcessResponse processResponse)
        {
            await CheckScannerFacade.SubmitCheckScanningResult(processResponse);
        }

        public void NotifyCloseAfterSuccess()
        {
            CheckScannerFacade.ResetSession();
            BusManager.Publish(new OrderSuccessfulPaymentMessage(this));
        }

        /// <summary>
        /// Any other resolution leaves the session in place and publishes nothing.
        /// </summary>
        public Task NotifyCloseAfterError(CheckProcessResponse response)
        {
            if (response.FTNIError.Resolution == ErrorResolution.RestartSession)
            {
                CheckScannerFacade.ResetSession();
                BusManager.Publish(new CheckScanningFinishedMessage(this));
            }
                
            return Task.CompletedTask;
        }
    }
}
