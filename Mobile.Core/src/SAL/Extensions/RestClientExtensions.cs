/*
 * Extension methods on IRestClient that build GET, POST and PUT requests for an endpoint and send
 * them through the client. Json.NET serializes request bodies and deserializes response content
 * into the caller's type. Each request message is disposed when its method returns, which is only
 * after the awaited response has arrived.
 */
using Mobile.Core.SAL.Contracts;
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Mobile.Core.SAL.Extensions
{
    public static class RestClientExtensions
    {
        /// <summary>
        /// Sends a GET and deserializes the response's Content string as T with default Json.NET
        /// settings.
        /// </summary>
        public static async Task<T> GetAsync<T>(this IRestClient restClient, string endpoint)
        {
            using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, endpoint);

            RestResponse response = await restClient.RequestAsync(request);

            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        /// <summary>
        /// Goes through RequestStreamAsync instead of RequestAsync and hands the response's stream
        /// back to the caller as is, without reading it.
        /// </summary>
        public static async Task<Stream> GetAsStreamAsync(this IRestClient restClient, string endpoint)
        {
            using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, endpoint);

            StreamRestResponse response = await restClient.RequestStreamAsync(request);

            return response.Content;
        }

        /// <summary>
        /// Returns the raw RestResponse so the caller can inspect it; the two-type overload below
        /// deserializes it instead.
        /// </summary>
        public static async Task<RestResponse> PostAsJsonAsync<T>(this IRestClient restClient, T data, string endpoint)
        {
            using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, endpoint);

            request.Content = new StringContent(JsonConvert.SerializeObject(data));
            // StringContent starts out as text/plain, so the header is replaced to mark the body
            // as JSON.
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

            return await restClient.RequestAsync(request);
        }

        /// <summary>
        /// S is the response type and T the body type; the body is serialized, posted, and the
        /// response Content deserialized as S.
        /// </summary>
        public static async Task<S> PostAsJsonAsync<S, T>(this IRestClient restClient, T data, string endpoint)
        {
            using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, endpoint);

            request.Content = new StringContent(JsonConvert.SerializeObject(data));
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

            RestResponse response = await restClient.RequestAsync(request);

            return JsonConvert.DeserializeObject<S>(response.Content);
        }

        /// <summary>
        /// Same steps as the POST overloads, using the PUT method.
        /// </summary>
        public static async Task<RestResponse> PutAsJsonAsync<T>(this IRestClient restClient, T data, string endpoint)
        {
            using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, endpoint);

            request.Content = new StringContent(JsonConvert.SerializeObject(data));
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

            return await restClient.RequestAsync(request);
        }

        /// <summary>
        /// Serializes T, sends it with PUT and deserializes the response Content as S.
        /// </summary>
        public static async Task<S> PutAsJsonAsync<S, T>(this IRestClient restClient, T data, string endpoint)
        {
            using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, endpoint);

            request.Content = new StringContent(JsonConvert.SerializeObject(data));
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

            RestResponse response = await restClient.RequestAsync(request);

            return JsonConvert.DeserializeObject<S>(response.Content);
        }
    }
}
