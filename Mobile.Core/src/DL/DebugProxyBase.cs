/*
 * Queues debug files as POST requests to the configured debug endpoint through PersistentClient
 * instead of sending them at once. Subclasses must set Configuration, PersistentClient and
 * DebugEndpoint before use.
 */
using Mobile.Core.SAL.Contracts;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using Mobile.Core.Utilities;
using Mobile.Core.SAL;

namespace Mobile.Core.DL
{
    public abstract class DebugProxyBase : BaseServiceProxy
    {
        protected ILogger Logger { get; set; }
        protected IConfiguration Configuration { get; set; }
        protected PersistentClient PersistentClient { get; set; }

        protected string DebugEndpoint { get; set; }
        public Task AddDebugFileAsync(byte[] file, string fileName)
        {
            return SendDebug(file, fileName);
        }

        public virtual async Task SendDebug(byte[]? file, string fileName)
        {
            var headers = new List<KeyValuePair<string, string>>();
            // The URL is BaseUrl followed directly by DebugEndpoint, and the file bytes and name
            // travel with the message.
            QueuableHttpMessage msg = new QueuableHttpMessage(Configuration.BaseUrl + DebugEndpoint, HttpMethod.Post, null, null, headers, file, fileName);
            await PersistentClient.QueueRequestAsync(msg);
        }
    }
}
