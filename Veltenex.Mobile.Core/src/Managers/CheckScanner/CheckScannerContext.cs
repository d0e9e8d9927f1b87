/*
 * Holds the active check-scanning session: order id, scanning credentials and session token, all
 * replaced together by Set; Reset puts the order id back to Guid.Empty and drops the credentials.
 */
using System;
using Mobile.Core.CheckScanner.Common.FTNI;

namespace Veltenex.Mobile.Core.Managers.CheckScanner
{
    public class CheckScannerContext : ICheckScannerContext
    {
        public Guid OrderId { get; private set; }
        public FTNICredentials Credentials { get; private set; }
        public string SessionToken { get; private set; }

        public void Set(Guid orderId, FTNICredentials credentials, string sessionToken)
        {
            OrderId = orderId;
            Credentials = credentials;
            SessionToken = sessionToken;
        }

        public void Reset()
        {
            OrderId = Guid.Empty;
            Credentials = null;
        }
    }
}
