/*
 * Carries the result of an HTTP call as raw bytes, together with status code, message and response
 * headers. The generic subclass adds a typed Data value, which is set either through its
 * constructor or later through SetData from an untyped object.
 */
using System.Net;
using System.Net.Http.Headers;

namespace Mobile.Core.SAL
{
    public class BinaryRestResponse<T> : BinaryRestResponse
    {
        public T Data { get; set; }

        public BinaryRestResponse() : base()
        { }

        public BinaryRestResponse(T data, string message, HttpStatusCode code) : base(code, message)
        {
            Data = data;
        }

        public void SetData(object data)
        {
            // The cast throws when data is not a T, so callers must pass a value of the declared
            // type.
            Data = (T)data;
        }
    }

    public class BinaryRestResponse
    {
        public string Message { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public HttpResponseHeaders ResponseHeaders { get; set; }
        public byte[] Content { get; set; }

        public BinaryRestResponse() { }

        public BinaryRestResponse(HttpStatusCode code, string message)
        {
            StatusCode = code;
            Message = message;
        }
    }
}
