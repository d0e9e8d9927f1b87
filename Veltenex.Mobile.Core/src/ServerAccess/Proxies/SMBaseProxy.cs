using System;
using Veltenex.Mobile.Core.Entities;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TinyIoC;
using JsonContent = Mobile.Core.JsonContent;
using Mobile.Core.DL;
using Mobile.Core;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    /// <summary>
    /// This is the base for server proxies. It supplies injected services and helpers that build
    /// URLs and queue requests.
    /// </summary>
    public class SMBaseProxy
    {
        [Inject]
        public ILogger Logger { get; set; }

        [Inject]
        public IConfiguration Configuration { get; set; }

        [Inject]
        public IRestClient RestClient { get; set; }

        [Inject]
        public ISecureStore SecureStore { get; set; }

        [Inject]
        public PersistentClient PersistentClient { get; set; }

        protected SMBaseProxy()
        {
            // The [Inject] properties are null until BuildUp fills them from the current
            // container. Derived constructors run after this, so they can already use them.
            TinyIoCContainer.Current.BuildUp(this);
        }

        /// <summary>
        /// This method constructs request url
        /// </summary>
        /// <param name="endpoint">Request end point</param>
        /// <returns>Return complete request Url</returns>
        protected string BuildRequestUri(string endpoint)
        {
            // A session must already be stored. With none, reading RedirectUrl throws.
            var session = SecureStore.Retrieve<SessionInfo>(Constants.SessionKey);

            // This is plain concatenation and adds no separator. RedirectUrl must end with "/" and
            // endpoint must not start with one.
            return session.RedirectUrl + endpoint;
        }

        /// <summary>
        /// This is the low level method that is used to send generic GET requests
        /// Returns the response object of type T
        /// </summary>
        protected async Task<T> GetResponse<T>(string endpoint, object payload = null)
            where T : new()
        {
            using (var httpRequest = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, BuildRequestUri(endpoint)))
            {
                // A GET carries a JSON body only when a payload is given.
                if (payload is not null)
                {
                    httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(payload));
                }

                var requestResult = await RestClient.RequestAsync<T>(httpRequest);

                return requestResult.Data;
            }
        }

        /// <summary>
        /// This is the low level method that is used to queue generic PUT requests
        /// </summary>
        protected async Task QueuePutRequest(string endpoint, object body)
        {
            // This returns once the request is queued, not when the server answers.
            var req = BuildRequest(BuildRequestUri(endpoint), body, System.Net.Http.HttpMethod.Put);
            await PersistentClient.QueueRequestAsync(req);
        }

        /// <summary>
        /// This is the low level method that is used to queue generic POST requests
        /// </summary>
        protected async Task QueuePostRequest(string endpoint, object body)
        {
            var req = BuildRequest(BuildRequestUri(endpoint), body, System.Net.Http.HttpMethod.Post);
            await PersistentClient.QueueRequestAsync(req);
        }

        /// <summary>
        /// This is the low level method that is used to queue generic DELETE requests
        /// </summary>
        protected async Task QueueDeleteRequest(string endpoint, object body = null)
        {
            var req = BuildRequest(BuildRequestUri(endpoint), body, System.Net.Http.HttpMethod.Delete);
            await PersistentClient.QueueRequestAsync(req);
        }

        /// <summary>
        /// This method constructs a queuable request with the given HTTP method
        /// </summary>
        private static QueuableHttpMessage BuildRequest(string requestUrl, object body, System.Net.Http.HttpMethod method)
        {
            var req = new QueuableHttpMessage(requestUrl, method);

            // A null body queues a request with no body. Null-valued properties are dropped, so a
            // field can never be sent as an explicit null.
            if (body is not null)
            {
                req.Body = JsonConvert.SerializeObject(body, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            }

            return req;
        }
    }
}
