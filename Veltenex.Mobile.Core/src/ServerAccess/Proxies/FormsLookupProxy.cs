/*
 * Downloads a named forms lookup with a GET to "forms/lookups/" plus the name, e.g. "states" gives
 * "forms/lookups/states". It returns the untyped RestResponse for the caller to parse.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Mobile.Core.SAL;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    public class FormsLookupProxy : SMBaseProxy
    {
        private const string FormsManagerLookupRoute = "forms/lookups/";

        public async Task<RestResponse> DownloadLookupAsync(string lookupName)
        {
            using (HttpRequestMessage httpRequest = new HttpRequestMessage(
                method: HttpMethod.Get,
                requestUri: BuildRequestUri(FormsManagerLookupRoute + lookupName)))
            {
                return await RestClient.RequestAsync(httpRequest);
            }
        }
    }
}
