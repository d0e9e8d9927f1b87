/*
 * Sends HTTP requests through one shared HttpClient and returns typed, plain, binary or stream
 * responses. Every public method takes the same path: the request is checked against
 * Configuration.BaseUrl, given a timeout, and handed to a Client extension method that does the
 * send and builds the response. Overloads without a timeout use the 30-second default.
 */
using Mobile.Core.Utilities;

using Newtonsoft.Json;

using System;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Mobile.Core.SAL
{
	public class RestClient : IRestClient
	{
		public IConfiguration Configuration { get; set; }
		protected IHttpClientHandlerFactory HttpClientHandlerFactory { get; set; }
		protected HttpClient Client { get; set; }
		/// <summary>
		/// Applied by every overload that takes no explicit timeout, including the binary, stream
		/// and allow-non-success variants, which have no timeout parameter at all.
		/// </summary>
		private TimeSpan DefaultTimeOut { get; } = TimeSpan.FromSeconds(30);


		public RestClient(IConfiguration configuration, IHttpClientHandlerFactory httpClientHandlerFactory)
		{
			this.HttpClientHandlerFactory = httpClientHandlerFactory;
			this.Configuration = configuration;

			// The HttpClient is built once per RestClient and reused for every request.
			this.Client = new HttpClient(this.HttpClientHandlerFactory.GetHttpClientHandler(true))
			{
				Timeout = System.Threading.Timeout.InfiniteTimeSpan // handle with custom timeouts
			};
		}

		/// <summary>
		/// Delegates to the timeout overload below, so the base-URL check and timeout setting
		/// happen only once, there.
		/// </summary>
		public virtual async Task<RestResponse<T>> RequestAsync<T>(HttpRequestMessage request, params JsonConverter[] converters) where T : new()
		{
			return await RequestAsync<T>(request, DefaultTimeOut, converters);
		}

		public virtual async Task<RestResponse<T>> RequestAsync<T>(HttpRequestMessage request, TimeSpan timeOut, params JsonConverter[] converters) where T : new()
		{
			// Each send runs the base-URL check before recording the timeout on the request; the
			// remaining send methods follow this same order.
			request.CheckBaseUrlRequest(Configuration.BaseUrl);
			request.SetTimeout(timeOut);
			// ConfigureAwait(false) lets the continuation resume on any thread instead of the
			// caller's context.
			return await Client.RequestAsync<T>(request, converters).ConfigureAwait(false);
		}

		public virtual async Task<RestResponse> RequestAsync(HttpRequestMessage request)
		{
			return await RequestAsync(request, DefaultTimeOut);
		}

		public virtual async Task<RestResponse> RequestAsync(HttpRequestMessage request, TimeSpan timeOut)
		{
			request.CheckBaseUrlRequest(Configuration.BaseUrl);
			request.SetTimeout(timeOut);
			return await Client.RequestAsync(request).ConfigureAwait(false);
		}

		/// <summary>
		/// Sends through a separate Client extension whose name points to non-success statuses
		/// being returned rather than treated as failures; the timeout is always the 30-second
		/// default.
		/// </summary>
		public virtual async Task<RestResponse> RequestAsyncAllowNonSuccess(HttpRequestMessage request)
		{
			request.CheckBaseUrlRequest(Configuration.BaseUrl);
			request.SetTimeout(DefaultTimeOut);
			return await Client.RequestAsyncAllowNonSuccess(request).ConfigureAwait(false);
		}

		public virtual async Task<BinaryRestResponse> RequestBinaryAsync(HttpRequestMessage request)
		{
			request.CheckBaseUrlRequest(Configuration.BaseUrl);
			request.SetTimeout(DefaultTimeOut);
			return await Client.RequestBinaryAsync(request).ConfigureAwait(false);
		}

		public virtual async Task<StreamRestResponse> RequestStreamAsync(HttpRequestMessage request)
        {
			request.CheckBaseUrlRequest(Configuration.BaseUrl);
			request.SetTimeout(DefaultTimeOut);
			return await Client.RequestStreamAsync(request).ConfigureAwait(false);
        }
	}
}
