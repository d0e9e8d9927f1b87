/*
 * A thin HTTP client for the FTNI service. Each method builds a request from
 * Configuration.FTNIBaseUrl plus a fixed path, adds an Accept header and usually a JSON body, and
 * sends it through RestClient. Session start, session validation and check submit accept
 * non-success replies, parse the body themselves and return null when it is not the expected JSON.
 * Image upload and IQA return RestClient's response so FTNIManager can check the status code.
 * After sign-in, the session token is appended to the URL path on every call.
 */
using Mobile.Core.SAL.Contracts;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace Mobile.Core.CheckScanner.Common.FTNI
{
    public class FTNIProxy : BaseServiceProxy
    {
        private ILogger Logger { get; set; }
        private IConfiguration Configuration { get; set; }
        private RestClient RestClient { get; set; }
        private PersistentClient PersistentClient { get; set; }

        /// <summary>
        /// The validation, image, IQA and check paths end in a slash, so the appended token forms
        /// the last path segment.
        /// </summary>
        private const string SessionEndpoint = "/Authentication/api/Session";
        private const string ValidateSessionEndpoint = "/Authentication/api/Validation/";
        private const string CheckImageEndpoint = "/Mobile/api/CheckImage/";
        private const string IQAEndpoint = "/Mobile/api/IQA/";
        private const string CheckSubmitEndpoint = "/Mobile/api/Check/";

        public FTNIProxy(ILogger logger, IConfiguration configuration, RestClient restClient, PersistentClient persistentClient)
        {
            Logger = logger;
            Configuration = configuration;
            RestClient = restClient;
            PersistentClient = persistentClient;
        }

        /// <summary>
        /// Posts username, password and device id; the anonymous object's property names become the
        /// JSON field names Username, Password and DeviceUID.
        /// </summary>
        public async Task<FTNISessionResponse> StartSessionAsync(string deviceUID, FTNICredentials credentials)
        {
            using (var httpRequest = new HttpRequestMessage(HttpMethod.Post, Configuration.FTNIBaseUrl + SessionEndpoint))
            {
                var request = new
                {
                    credentials.Username,
                    credentials.Password,
                    DeviceUID = deviceUID
                };

                httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(request));
                httpRequest.Headers.Add("Accept", "application/json");

                // Non-success replies are still parsed, so FTNIManager can read an ErrorCode from
                // a rejected sign-in.
                var restResponse = await RestClient.RequestAsyncAllowNonSuccess(httpRequest);

                if (restResponse.Content.TryParseJson(out FTNISessionResponse sessionResponse, MissingMemberHandling.Ignore))
                {
                    return sessionResponse;
                }
                return null;
            }
        }

        public async Task<FTNISessionValidationResponse> GetSessionValidationAsync(string sessionToken)
        {
            // GET with the token as the last path segment; the reply only needs an IsActive flag.
            using (var httpRequest = new HttpRequestMessage(HttpMethod.Get, Configuration.FTNIBaseUrl + ValidateSessionEndpoint + sessionToken))
            {
                httpRequest.Headers.Add("Accept", "application/json");

                var restResponse = await RestClient.RequestAsyncAllowNonSuccess(httpRequest);

                if (restResponse.Content.TryParseJson(out FTNISessionValidationResponse sessionResponse, MissingMemberHandling.Ignore))
                {
                    return sessionResponse;
                }
                return null;
            }
        }

        /// <summary>
        /// side is the CheckSide integer, 0 for front and 1 for back, and image is the Base64 text
        /// of the JPEG file.
        /// </summary>
        public async Task<RestResponse> PostCheckImageAsync(int side, string image, string sessionToken)
        {
            using (var httpRequest = new HttpRequestMessage(HttpMethod.Post, Configuration.FTNIBaseUrl + CheckImageEndpoint + sessionToken))
            {
                var request = new
                {
                    CheckSide = side,
                    Image = image
                };

                httpRequest.Headers.Add("Accept", "application/json");
                httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(request));

                return await RestClient.RequestAsync(httpRequest);
            }
        }

        public async Task<RestResponse<IQAResponse>> IQAAsync(string deviceUID, string sessionToken)
        {
            using (var httpRequest = new HttpRequestMessage(HttpMethod.Post, Configuration.FTNIBaseUrl + IQAEndpoint + sessionToken))
            {
                // The body names the device and carries a fixed ImageType string.
                var request = new
                {
                    DeviceUID = deviceUID,
                    ImageType = "WWMobileDevice"
                };

                httpRequest.Headers.Add("Accept", "application/json");
                httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(request));

                return await RestClient.RequestAsync<IQAResponse>(httpRequest);
            }
        }

        /// <summary>
        /// Serializes the whole CheckPayment; Json.NET also writes public fields by default, so
        /// EPayCustomerId is included.
        /// </summary>
        public async Task<CheckSubmitResponse> PostCheckAsync(CheckPayment check, string sessionToken)
        {
            using (var httpRequest = new HttpRequestMessage(HttpMethod.Post, Configuration.FTNIBaseUrl + CheckSubmitEndpoint + sessionToken))
            {
                httpRequest.Headers.Add("Accept", "application/json");
                httpRequest.Content = new JsonContent(JsonConvert.SerializeObject(check));

                var restResponse = await RestClient.RequestAsyncAllowNonSuccess(httpRequest);

                // JSON members that have no matching property are ignored, and properties absent
                // from the reply keep their defaults, such as Status 0, which FTNIManager treats
                // as a failure.
                if (restResponse.Content.TryParseJson(out CheckSubmitResponse checkSubmit, MissingMemberHandling.Ignore))
                {
                    return checkSubmit;
                }

                return null;
            }
        }
    }
}
