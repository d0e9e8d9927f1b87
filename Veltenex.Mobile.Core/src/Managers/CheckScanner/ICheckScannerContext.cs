/*
 * State of one check scanning session: order id, scanner credentials and session token, given
 * together to Set.
 */
using Mobile.Core.CheckScanner.Common.FTNI;

namespace Veltenex.Mobile.Core.Managers.CheckScanner;

public interface ICheckScannerContext
{
    Guid OrderId { get; }
    FTNICredentials Credentials { get; }
    string SessionToken { get; }
    void Set(Guid orderId, FTNICredentials credentials, string sessionToken);
    void Reset();
}
