/*
 * Uploads a support file by wrapping its bytes, base name and extension in JSON. The request is a
 * POST to "support/log", passed to the persistent client's queue rather than sent directly.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Mobile.Core.DL;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using ILogger = Mobile.Core.Utilities.ILogger;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    public class DebugProxy : DebugProxyBase
    {
        public DebugProxy(ILogger logger, IConfiguration configuration, global::Mobile.Core.SAL.PersistentClient persistentClient)
        {
            this.Logger = logger;
            this.Configuration = configuration;
            this.PersistentClient = persistentClient;

            // The endpoint is appended directly to Configuration.BaseUrl, so BaseUrl needs a
            // trailing slash for the path to join correctly.
            this.DebugEndpoint = "support/log";
        }

        public override async Task SendDebug(byte[] file, string fileName)
        {
            QueuableHttpMessage httpMessage = new QueuableHttpMessage(this.Configuration.BaseUrl + this.DebugEndpoint, HttpMethod.Post);

            var debugParameter = new SupportFileParameter
            {
                FileName = Path.GetFileNameWithoutExtension(fileName),
                Extension = Path.GetExtension(fileName).Substring(1),
                FileBytes = file
            };

            string json = JsonConvert.SerializeObject(debugParameter);

            httpMessage.Body = json;
            
            await this.PersistentClient.QueueRequestAsync(httpMessage);
        }

        class SupportFileParameter
        {
            public string FileName { get; set; }
            public string Extension { get; set; }

            /// <summary>
            /// FileBytes is written through ByteArrayConverter instead of the serializer's default
            /// handling for byte arrays.
            /// </summary>
            [JsonConverter(typeof(Veltenex.Mobile.Core.Extensions.ByteArrayConverter))]
            public byte[] FileBytes { get; set; }
        }
    }
}
