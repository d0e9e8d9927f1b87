/*
 * Check scanning for an order: try to start a session (bool result), submit a processed check,
 * reset.
 */
using Mobile.Core.CheckScanner.Common.FTNI;

namespace Veltenex.Mobile.Core.Managers.CheckScanner;

public interface ICheckScannerFacade
{
    Task<bool> TryStartScanningSession(Guid workOrderId, CancellationToken cancellationToken);
    Task SubmitCheckScanningResult(CheckProcessResponse checkProcessResponse);
    void ResetSession();
}
