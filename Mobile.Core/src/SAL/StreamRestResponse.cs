/*
 * Holds the status, message and headers of a REST call whose body is kept as a Stream rather than
 * a string. The caller that receives it decides when the stream is read and disposed.
 */
using System.IO;
using System.Net;
using System.Net.Http.Headers;

namespace Mobile.Core.SAL
{
    public class StreamRestResponse
    {
        public string Message { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public HttpResponseHeaders ResponseHeaders { get; set; }
        public Stream Content { get; set; }
        
        public StreamRestResponse() { }

        public StreamRestResponse(HttpStatusCode code, string message)
        {
            this.StatusCode = code;
            this.Message = message;
        }

    }
}
