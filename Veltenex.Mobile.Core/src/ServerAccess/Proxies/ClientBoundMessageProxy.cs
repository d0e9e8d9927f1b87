/*
 * Fetches and deletes pending client-bound messages on a service rooted at Constants.CBMBaseUrl
 * instead of the configured base URL. Each method sends its request through the injected REST
 * client and returns the deserialized body envelope.
 */
using System.Net.Http;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Entities.Response;
using Veltenex.Mobile.Core.Entities.Request;
using System.Threading.Tasks;
using Veltenex.Mobile.Core.Entities.Response.Cbm;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    public class ClientBoundMessageProxy : SMBaseProxy
    {
        private const string MessageEndpoint = "/cbmapi/ClientBoundMessage/GetClientBoundMessage";
        private const string DeleteEndpoint = "/cbmapi/ClientBoundMessage/DeleteCBMbyEmpID";
        
        /// <summary>
        /// Logger and REST client come through the constructor and are assigned to the inherited
        /// properties, so this proxy works without any other setup.
        /// </summary>
        public ClientBoundMessageProxy(ILogger logger, IRestClient restClient)
        {
            this.Logger = logger;
            this.RestClient = restClient;
        }

        public async Task<Entities.Response.Response<ClientBoundMessage>> GetPendingMessagesAsync(long lastMessageId, string username, string companyId)
        {
            // All three parameters go in the query string. For example, username "e1", companyId
            // "7" and lastMessageId 42 give "?empID=e1&companyNumber=7&lastMessageID=42" after the
            // endpoint.
            using (var httpRequest = new HttpRequestMessage(HttpMethod.Get, Constants.CBMBaseUrl + MessageEndpoint + $"?empID={username}&companyNumber={companyId}&lastMessageID={lastMessageId}"))
            {
                var response = await this.RestClient.RequestAsync<Entities.Response.Response<ClientBoundMessage>>(httpRequest);

                return response.Data;
            }
        }

        public async Task<Entities.Response.Response<bool>> DeletePendingMessagesAsync(string username, string companyId)
        {
            // The delete is a POST with no body; the employee and company are identified only by
            // query-string values.
            using (var httpRequest = new HttpRequestMessage(HttpMethod.Post, Constants.CBMBaseUrl + DeleteEndpoint + "?empID=" + username + "&companyNumber=" + companyId))
            {
                var response = await this.RestClient.RequestAsync<Entities.Response.Response<bool>>(httpRequest);

                return response.Data;
            }
        }
    }
}
