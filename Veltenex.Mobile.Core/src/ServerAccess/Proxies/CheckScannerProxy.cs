/*
 * Fetches FTNI credentials for an order. It posts the order id as JSON to a payments endpoint and
 * returns the credentials unwrapped from the response.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core;
using Mobile.Core.CheckScanner.Common;
using Mobile.Core.CheckScanner.Common.FTNI;
using Mobile.Core.SAL;
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Extensions;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    public class CheckScannerProxy : SMBaseProxy
    {
        private const string CredentialsEndpoint = "Payments/SolleVikPayments/GetFTNICredentials";

        public async Task<FTNICredentials> GetCredentials(Guid orderId, CancellationToken token)
        {
            var url = this.BuildRequestUri(CredentialsEndpoint);

            using (var httpRequest = new HttpRequestMessage(HttpMethod.Post, url))
            {
                // This serializes as {"OrderId":"…"}, with the Guid in its default hyphenated
                // string form.
                var credentialsParam = new
                {
                    OrderId = orderId.ToString()
                };

                httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(credentialsParam));
                // The requested type is itself a RestResponse, so the result is nested:
                // response.Data is the parsed body, and its Data is the credentials.
                var response = await this.RestClient.RequestAsync<RestResponse<FTNICredentials>>(httpRequest);
                return response.Data.Data;
            }
        }
    }
}
