/*
 * Carries the outcome of a REST call: status code, message, response headers and raw content as a
 * string. The generic subclass adds a typed Data value, which can be set after construction
 * through SetData.
 */
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http.Headers;

namespace Mobile.Core.SAL
{
	public class RestResponse<T> : RestResponse
	{
		public T Data { get; set; }

		public RestResponse() : base() { }
		public RestResponse(T data, string message, HttpStatusCode code) : base(code, message)
		{
			this.Data = data;
		}

		/// <summary>
		/// Casts without checking the type, so an object that is not a T makes the cast throw.
		/// </summary>
		public void SetData(object data)
		{
			this.Data = (T)data;
		}
	}

	public class RestResponse
	{
		public string Message { get; set; }
		public HttpStatusCode StatusCode { get; set; }
		public HttpResponseHeaders ResponseHeaders { get; set; }
		public string Content { get; set; }

		public RestResponse() { }

		public RestResponse(HttpStatusCode code, string message)
		{
			this.StatusCode = code;
			this.Message = message;
		}

	}
}
