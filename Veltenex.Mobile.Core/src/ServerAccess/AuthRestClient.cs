/*
 * Logs each outgoing request, attaches a bearer token from the stored session plus versioning
 * headers, then lets the base REST client send it. The JSON, plain and binary request overrides
 * all follow this same sequence. If the base call throws OAuthException, a ForceLogoutEvent is
 * published on the bus and the exception is rethrown, so the caller still sees the failure. The
 * session is read from the secure store on every request, so a session saved or cleared elsewhere
 * applies to the next call without rebuilding the client.
 */
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Net.Http;

using System;

using Veltenex.Mobile.Core.Entities;

using Mobile.Core;
using Mobile.Core.Bus;
using Mobile.Core.DL;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Newtonsoft.Json;

namespace Veltenex.Mobile.Core.ServerAccess
{
    public class AuthRestClient : RestClient
    {
        private readonly BusManager BusManager;
        private readonly ISecureStore SecureStore;
        private readonly ILogger Logger;

        public AuthRestClient(IConfiguration configuration, IHttpClientHandlerFactory httpClientHandlerFactory, BusManager busManager, ISecureStore sessionStore, ILogger logger)
        : base(configuration, httpClientHandlerFactory)
        {
            this.BusManager = busManager;
            // The sessionStore argument is kept as SecureStore and is the only source of the token
            // that EnsureRequestHeaders attaches.
            this.SecureStore = sessionStore;
            this.Logger = logger;
        }
        
        public override async Task<RestResponse<T>> RequestAsync<T>(HttpRequestMessage request, TimeSpan timeOut, params JsonConverter[] converters)
        {
            try
            {
                this.Logger.Info($"{request.Method} {request.RequestUri}");
                // Headers must be set before delegating, because the base call sends the request
                // as it stands at that point.
                this.EnsureRequestHeaders(request);
                request.EnsureHeadersForVersioning();

                return await base.RequestAsync<T>(request, timeOut, converters);
            }
            catch (OAuthException)
            {
                this.Logger.Info("AuthRestClient Dispatching Force Logout");
                // Publishing before the rethrow lets bus subscribers react even when the caller
                // catches and ignores the exception.
                this.BusManager.Publish<ForceLogoutEvent>(new ForceLogoutEvent(this));
                throw;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override async Task<RestResponse> RequestAsync(HttpRequestMessage request, TimeSpan timeOut)
        {
            try
            {
                this.Logger.Info($"{request.Method} {request.RequestUri}");
                this.EnsureRequestHeaders(request);
                request.EnsureHeadersForVersioning();
                return await base.RequestAsync(request, timeOut);
            }
            catch (OAuthException)
            {
                this.Logger.Info("AuthRestClient Dispatching Force Logout");
                this.BusManager.Publish<ForceLogoutEvent>(new ForceLogoutEvent(this));
                throw;
            }
        }

        public override async Task<BinaryRestResponse> RequestBinaryAsync(HttpRequestMessage request)
        {
            try
            {
                this.Logger.Info($"{request.Method} {request.RequestUri}");
                this.EnsureRequestHeaders(request);
                request.EnsureHeadersForVersioning();
                return await base.RequestBinaryAsync(request);
            }
            catch (OAuthException)
            {
                this.Logger.Info("AuthRestClient Dispatching Force Logout");
                this.BusManager.Publish<ForceLogoutEvent>(new ForceLogoutEvent(this));
                throw;
            }
        }

        /// <summary>
        /// When no session is stored under Constants.SessionKey, the request is left as it is,
        /// keeping any Authorization header already on it. When a session exists, any earlier
        /// Authorization header is replaced with "Bearer" plus the SessionId.
        /// </summary>
        private void EnsureRequestHeaders(HttpRequestMessage request)
        {
            var userSessionInfo = this.SecureStore.Retrieve<SessionInfo>(Constants.SessionKey);

            if (userSessionInfo != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", userSessionInfo.SessionId);
            }
        }
    }
}
