using System.Net.Http.Headers;
using System.Net.Http;
using System.Security.Cryptography;
using System;
using Mobile.Core.Utilities.Telematics;
using System.Threading.Tasks;
using Mobile.Core.Utilities;
using Mobile.Core.DL;
using Newtonsoft.Json;
using Mobile.Core.SAL.Extensions;

namespace Mobile.Core.SAL.Telematics
{
    /// <summary>
    /// Wraps one HttpClient for the tracking service and attaches the stored session token as a
    /// bearer header on the requests that go through EnsureRequestHeaders.
    /// </summary>
    public class TelematicsRestClient : ITelematicsRestClient
    {
        protected IHttpClientHandlerFactory HttpClientHandlerFactory { get; set; }
        protected HttpClient Client { get; set; }
        private ILogger Logger { get; set; }
        private ISecureStore SecureStore { get; set; }
        private TimeSpan DefaultTimeOut { get; } = TimeSpan.FromSeconds(30);
        private TelematicsConfigurationResponse TelematicsConfigurationResponse { get; set; }

        public TelematicsRestClient(IHttpClientHandlerFactory httpClientHandlerFactory, ILogger logger, ISecureStore secureStore)
        {
            HttpClientHandlerFactory = httpClientHandlerFactory;
            Logger = logger;
            SecureStore = secureStore;

            // Must run before any request, because the header and base-host checks read this
            // stored response; calling it again picks up a newer token.
            UpdateTelematicsConfigurationResponse();

            // A single HttpClient is created per instance and reused for every request. Its timeout
            // is infinite, so the per-request timeout set through SetTimeout governs each call.
            Client = new HttpClient(HttpClientHandlerFactory.GetHttpClientHandler(enableCompression: true))
            {
                Timeout = System.Threading.Timeout.InfiniteTimeSpan
            };
        }

        /// <summary>
        /// Makes a request with the given timeout
        /// </summary>
        public virtual async Task<RestResponse> RequestAsync(HttpRequestMessage request, TimeSpan timeOut)
        {
            // This logs the method and full URI, including any query string.
            Logger.Info($"{request.Method.ToString()} {request.RequestUri.ToString()}");

            EnsureRequestHeaders(request);
            request.SetTimeout(timeOut);
            return await Client.RequestAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Makes a request for a binary response with the default timeout
        /// </summary>
        public virtual async Task<BinaryRestResponse> RequestBinaryAsync(HttpRequestMessage request)
        {
            Logger.Info($"{request.Method.ToString()} {request.RequestUri.ToString()}");

            EnsureRequestHeaders(request);
            request.SetTimeout(this.DefaultTimeOut);
            return await Client.RequestBinaryAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Makes a request with the default timeout and deserializes the result as the desired type
        /// </summary>
        public async Task<RestResponse<T>> RequestAsync<T>(HttpRequestMessage request, params JsonConverter[] converters) where T : new()
        {
            Logger.Info($"{request.Method.ToString()} {request.RequestUri.ToString()}");

            EnsureRequestHeaders(request);
            request.SetTimeout(this.DefaultTimeOut);
            return await Client.RequestAsync<T>(request, converters: converters).ConfigureAwait(false);
        }

        /// <summary>
        /// Makes a request with the default timeout
        /// </summary>
        public async Task<RestResponse> RequestAsync(HttpRequestMessage request)
        {
            return await RequestAsync(request, this.DefaultTimeOut);
        }

        /// <summary>
        /// Makes a request with the default timeout and allows for non success HTTP status bodies
        /// </summary>
        public async Task<RestResponse> RequestAsyncAllowNonSuccess(HttpRequestMessage request)
        {
            // Unlike the overloads above, this one checks the request against the configured host
            // and does not call EnsureRequestHeaders.
            request.CheckBaseUrlRequest(TelematicsConfigurationResponse.GpsProcessorHost);
            request.SetTimeout(DefaultTimeOut);

            return await Client.RequestAsyncAllowNonSuccess(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Makes a request with the default timeout and returns the response as a stream
        /// </summary>
        public async Task<StreamRestResponse> RequestStreamAsync(HttpRequestMessage request)
        {
            request.CheckBaseUrlRequest(TelematicsConfigurationResponse.GpsProcessorHost);
            request.SetTimeout(DefaultTimeOut);

            return await Client.RequestStreamAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Makes a request and deserializes the result as the desired type
        /// </summary>
        /// <param name="request">The request to execute</param>
        /// <param name="timeOut">The timespan for the response timeout</param>
        /// <param name="converters">Any optional JsonConverter overrides</param>
        public async Task<RestResponse<T>> RequestAsync<T>(HttpRequestMessage request, TimeSpan timeOut, params JsonConverter[] converters) where T : new()
        {
            request.CheckBaseUrlRequest(TelematicsConfigurationResponse.GpsProcessorHost);
            request.SetTimeout(timeOut);

            return await Client.RequestAsync<T>(request, converters: converters).ConfigureAwait(false);
        }

        /// <summary>
        /// Re-reads the stored session from the secure store. If nothing is stored under the key,
        /// later requests will dereference whatever Retrieve returned.
        /// </summary>
        public void UpdateTelematicsConfigurationResponse()
        {
            TelematicsConfigurationResponse = SecureStore.Retrieve<TelematicsConfigurationResponse>(TelematicsConstants.TelematicsSessionKey);
        }

        private void EnsureRequestHeaders(HttpRequestMessage request)
        {
            // The token is read at send time, so refreshing the stored response changes the header
            // on the next request.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", TelematicsConfigurationResponse.Token);
        }
    }
}
