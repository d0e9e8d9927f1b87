/*
 * HTTP client contract: callers build an HttpRequestMessage and receive a RestResponse in typed,
 * untyped, binary or stream form.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Mobile.Core.SAL
{
    public interface IRestClient
    {
        /// <summary>
        /// Typed results require T to have a parameterless constructor and accept optional
        /// Newtonsoft JsonConverter instances.
        /// </summary>
        Task<RestResponse<T>> RequestAsync<T>(HttpRequestMessage request, params JsonConverter[] converters)
            where T : new();

        /// <summary>
        /// The TimeSpan overloads take a per-request timeout.
        /// </summary>
        Task<RestResponse<T>> RequestAsync<T>(HttpRequestMessage request, TimeSpan timeOut, params JsonConverter[] converters)
            where T : new();

        Task<RestResponse> RequestAsync(HttpRequestMessage request);

        Task<RestResponse> RequestAsync(HttpRequestMessage request, TimeSpan timeOut);

        Task<RestResponse> RequestAsyncAllowNonSuccess(HttpRequestMessage request);

        Task<BinaryRestResponse> RequestBinaryAsync(HttpRequestMessage request);

        Task<StreamRestResponse> RequestStreamAsync(HttpRequestMessage request);
    }
}
