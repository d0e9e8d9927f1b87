using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.Response;
using System;
using System.Threading.Tasks;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    /// <summary>
    /// Calls for a work order's installed systems and equipment. Writes are queued; the client
    /// system list is fetched at once.
    /// </summary>
    public class SystemsProxy : SMBaseProxy
    {
        #region Service EndPoints

        private const string SystemEndPoint = "mobile/orders/system/";
        private const string ClientSystemEndPoint = "mobile/system/customer/";

        #endregion

        #region Public Methods

        /// <summary>
        ///     Detaches Installed Systems and Equipment from Work Order
        /// </summary>
        /// <param name="orderId">Guid</param>
        /// <param name="systemId">Guid</param>
        public async Task DetachSystem(Guid orderId, Guid systemId)
        {
            // The system id travels in the DELETE body, not the path. Only the order id is in the
            // URL.
            await QueueDeleteRequest($@"{SystemEndPoint}{orderId}", new { systemId }); 
        }

        /// <summary>
        ///     Asosciate Installed Systems and Equipment for Work Order
        /// </summary>
        /// <param name="orderId">Order Guid</param>
        /// <param name="clientSystemId">Installed System and Equipment Id</param>
        public async Task AttachSystem(Guid orderId, Guid clientSystemId)
        {
            // Both ids are in the path, so no body is queued.
            await QueuePostRequest($@"{SystemEndPoint}{orderId}/{clientSystemId}", null);
        }

        /// <summary>
        ///     Gets Installed Systems and Equipment of the order's client
        /// </summary>
        /// <param name="orderClientId">Guid</param>
        /// <returns>Client systems</returns>
        public async Task<Entities.System[]> GetClientSystems(Guid orderClientId)
        {
            var session = SecureStore.Retrieve<SessionInfo>(Constants.SessionKey);
            var requestUrl = $"{session.RedirectUrl}{ClientSystemEndPoint}{orderClientId}";

            using var httpRequest = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, requestUrl);

            // This is sent at once rather than queued, so it needs a connection. The outer Data is
            // the deserialized Response and the inner Data is its array.
            var response = await RestClient.RequestAsync<Entities.Response.Response<Entities.System[]>>(httpRequest);

            return response.Data.Data; 
        }

        /// <summary>
        /// This is used to change an existing System and save it to db
        /// </summary>
        public async Task ChangeExistingSystem(Guid orderId, Entities.System deltaSystem)
        {
            await SendPutRequest(orderId, deltaSystem);
        }

        /// <summary>
        /// This is used to save a new system along with the association to work order
        /// </summary>
        public async Task SaveNewSystemAndAttachToOrder(Guid orderId, Entities.System newSystem)
        {
            await SendPutRequest(orderId, newSystem);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This request is used to update a system (as well as save a new one) and save it to db
        /// </summary>
        private async Task SendPutRequest(Guid orderId, Entities.System payload)
        { 
            await QueuePutRequest($@"{SystemEndPoint}{orderId}", payload); 
        }
        #endregion
    }
}
