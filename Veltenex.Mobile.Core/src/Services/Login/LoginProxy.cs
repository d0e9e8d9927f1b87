/*
 * Logs in by posting credentials with its own HttpClient instead of the shared RestClient, then
 * parses the reply with LoginResponseConverter. If the first attempt fails with a redirect, it
 * retries once at the redirect URL. Token validation goes through RestClient and surfaces failure
 * only as an exception. Logout is a body-less PUT queued on the persistent client.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Mobile.Core.DL;

namespace Veltenex.Mobile.Core.Services.Login
{
    public class LoginProxy : SMBaseProxy
    {
        private const string AuthenticateEndpoint = "account/login";
        private const string CheckTokenEndpoint = "account/validate/jwt";
        private const string LogoutEndPoint = "account/logout/clearSession";

        /// <summary>
        /// A single converter instance is reused for every login; it holds only constant field
        /// names.
        /// </summary>
        private readonly LoginResponseConverter loginResponseConverter = new LoginResponseConverter();
        
        public LoginProxy()
        {
        }

        public async Task<LoginResult> LoginAsync(string companyId, string employeeId, string password)
        {
            // The same HttpClient serves the first attempt and the redirect retry, and it is
            // disposed when LoginAsync finishes.
            using (var client = new HttpClient())
            {
                try
                {
                    return await ExecuteLoginAsync(client, this.Configuration.BaseUrl + AuthenticateEndpoint, companyId, employeeId, password);
                }
                catch (Exception ex)
                {
                    // ExecuteLoginAsync wraps every failure in LoginException, so a
                    // RedirectException from the request shows up here as the InnerException. The
                    // retry happens once only; a failure at the redirect URL propagates to the
                    // caller.
                    if (ex.InnerException is global::Mobile.Core.RedirectException redirectException)
                    {
                        var redirectUrl = redirectException.RedirectURL;
                        return await ExecuteLoginAsync(client, redirectUrl, companyId, employeeId, password);
                    }
                    else
                    {
                        // Re-throw the exception if it's not the expected type
                        throw;
                    }
                }
            }
        }

        private async Task<LoginResult> ExecuteLoginAsync(HttpClient client, string url, string companyId, string empId, string data)
        {
            using (HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url))
            {
                // The password goes in the "data" field, and the property names are serialized
                // exactly as written here.
                var postData = new
                {
                    companyId = companyId,
                    empId = empId,
                    data = data
                };

                // Versioning headers are added as in AuthRestClient, but no Authorization header
                // is set.
                httpRequest.EnsureHeadersForVersioning();
                
                string json = JsonConvert.SerializeObject(postData);
                httpRequest.Content = new StringContent(json, Encoding.UTF8, "application/json");

                try
                {
                    var response = await client.RequestAsync<LoginResult>(httpRequest, loginResponseConverter);

                    // A missing body or any status other than 200 becomes a LoginResult with
                    // InitialRequestFailure instead of an exception.
                    if (response.Data == null || response.StatusCode != HttpStatusCode.OK)
                    {
                        return new LoginResult(LoginFailureReason.InitialRequestFailure);
                    }

                    return response.Data;
                }
                catch (Exception ex)
                {
                    // Every failure, including one thrown by the converter, is rethrown as
                    // LoginException with the original kept as its inner exception.
                    throw new LoginException(ex.Message, ex);
                }
            }
        }
        
        /// <summary>
        /// The response is discarded, so an invalid token shows up only as an exception thrown by
        /// RestClient.
        /// </summary>
        public async Task ValidateLoginTokenAsync()
        {
            string url = this.Configuration.BaseUrl + CheckTokenEndpoint;

            using (var httpRequest = new HttpRequestMessage(HttpMethod.Get, url))
            {
                await this.RestClient.RequestAsync(httpRequest);
            }
        }
        
        public async Task LogoutAsync()
        {
            QueuableHttpMessage queuableHttpMessage = new QueuableHttpMessage(this.Configuration.BaseUrl + LogoutEndPoint, HttpMethod.Put);

            await this.PersistentClient.QueueRequestAsync(queuableHttpMessage);
        }

        public class LoginException : Exception
        {
            public LoginException(string message) : base(message) { }
            public LoginException(string message, Exception inner) : base(message, inner) { }
        }
    }
}
