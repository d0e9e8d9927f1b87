/*
 * Produces a TimeoutHandler for HTTP use, with compression turned on or off by the caller.
 */
using Mobile.Core.SAL;

namespace Mobile.Core.Utilities;

public interface IHttpClientHandlerFactory
{
    TimeoutHandler GetHttpClientHandler(bool enableCompression);
}
