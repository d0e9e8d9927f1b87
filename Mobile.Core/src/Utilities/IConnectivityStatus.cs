/*
 * Contract reporting whether a connection is currently available.
 */
namespace Mobile.Core.Utilities
{
    public interface IConnectivityStatus
    {
        bool IsConnected();
    }
}
