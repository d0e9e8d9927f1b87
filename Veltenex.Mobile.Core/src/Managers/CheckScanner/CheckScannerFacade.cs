/*
 * Starts a check-scanning session for a work order and passes its results on to payments.
 * TryStartScanningSession fetches credentials from the server and opens a session with
 * FTNIManager. Only when both succeed and the token is not cancelled does it store order,
 * credentials and token in the shared ICheckScannerContext. SubmitCheckScanningResult and
 * ResetSession then read and clear that same context, so a session has to be started first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core;
using Mobile.Core.CheckScanner.Common.FTNI;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Managers.Order.Payments;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.CheckScanner
{
    public class CheckScannerFacade : SMBaseManager, ICheckScannerFacade
    {
        [Inject] public ICheckScannerContext CheckScannerContext { get; set; }
        [Inject] public FTNIManager FTNIManager { get; set; }
        [Inject] public CheckScannerProxy ScannerProxy { get; set; }
        [Inject] public IDialog Dialog { get; set; }
        [Inject] public IWorkOrderManager WorkOrderManager { get; set; }
        [Inject] public ISupportInformation SupportInformation { get; set; }
        [Inject] public IOrderPaymentsManager PaymentsManager { get; set; }

        /// <summary>
        /// Returns true only after the context has been set. False means the scanner should not
        /// open, and any reason for the user has already been shown and dismissed.
        /// </summary>
        public async Task<bool> TryStartScanningSession(Guid workOrderId, CancellationToken cancellationToken)
        {
            FTNICredentials credentials;
            try
            {
                credentials = await ScannerProxy.GetCredentials(workOrderId, cancellationToken);
            }
            catch (Exception e)
            {
                return await HandleException(e, cancellationToken);
            }

            // A null response means the account may not use scanning, so the restricted-feature
            // dialog is shown.
            if (credentials == null)
            {
                return await ShowAndAwaitDialog(ScannerStrings.RestrictedFeatureTitle,
                    ScannerStrings.RestrictedFeatureDescription);
            }

            // Cancellation is checked after each awaited step, so a cancelled request returns
            // quietly without showing a dialog or touching the context.
            if (cancellationToken.IsCancellationRequested)
                return false;

            var sessionResponse = await FTNIManager.StartSession(SupportInformation.DeviceId, credentials);

            if (!sessionResponse.Success)
            {
                var fTNIError = sessionResponse.FTNIError;
                return await ShowAndAwaitDialog(fTNIError.Description, fTNIError.Message);
            }

            if (cancellationToken.IsCancellationRequested)
                return false;

            CheckScannerContext.Set(workOrderId, credentials, sessionResponse.EncryptedToken);

            return true;
        }

        /// <summary>
        /// Cancellation, whether by token or by OperationCanceledException, ends silently. A
        /// timeout, thrown directly or wrapped in a RestException, gets its own dialog. Anything
        /// else falls back to the restricted-feature dialog.
        /// </summary>
        private async Task<bool> HandleException(Exception e, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return false;

            if (e is OperationCanceledException)
            {
                return false;
            }

            if(e is RestException && e.InnerException is TimeoutException
               || e is TimeoutException)
            {
                return await ShowAndAwaitDialog(
                    ScannerStrings.CredentialsFetchTimeoutTitle,
                    ScannerStrings.CredentialsFetchTimeoutDescription);
            }

            return await ShowAndAwaitDialog(ScannerStrings.RestrictedFeatureTitle,
                ScannerStrings.RestrictedFeatureDescription);
        }

        /// <summary>
        /// Pays against the order recorded by TryStartScanningSession; after ResetSession that
        /// OrderId is Guid.Empty.
        /// </summary>
        public async Task SubmitCheckScanningResult(CheckProcessResponse checkProcessResponse)
        {
            await this.PaymentsManager.MakeScannedCheckPaymentAsync(CheckScannerContext.OrderId, checkProcessResponse,
                CheckScannerContext);
        }

        public void ResetSession()
        {
            CheckScannerContext.Reset();
        }

        /// <summary>
        /// Waits until the OK callback completes the task, then always returns false so failure
        /// paths can return its result directly.
        /// </summary>
        private async Task<bool> ShowAndAwaitDialog(string title, string message)
        {
            var tcs = new TaskCompletionSource<bool>();

            Dialog.WithOkButton(title, message, () =>
            {
                tcs.SetResult(true);
            });

            await tcs.Task;

            return false;
        }
    }
}
