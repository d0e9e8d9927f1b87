/*
 * Sends tracking batches: the positions are serialized as a JSON body, addressed to the configured
 * GPS processor host plus the GpsEvents path, and handed to PersistentClient's request queue as a
 * POST.
 */
using Mobile.Core.DL;
using Mobile.Core.SAL.Telematics;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using TinyIoC;

namespace Mobile.Core.Utilities.Telematics
{
    public class TelematicsProxy
    {
        [Inject]
        public TelematicsPersistentClient PersistentClient { get; set; }

        private const string InsertTrackingEndPoint = "/GpsEvents";

        public TelematicsProxy()
        {
            // BuildUp fills the [Inject] property from the current TinyIoC container, so
            // TelematicsPersistentClient must be registered before this constructor runs.
            TinyIoC.TinyIoCContainer.Current.BuildUp(this);
        }

        public async Task InsertTrackingAsync(TelematicsConfigurationResponse TelematicsConfiguration, IEnumerable<TelematicsPosition> pointsToUpload)
        {
            var host = TelematicsConfiguration.GpsProcessorHost + InsertTrackingEndPoint;
            var method = HttpMethod.Post;

            var httprequest = new QueuableHttpMessage(host, method)
            {
                Body = JsonConvert.SerializeObject(pointsToUpload)
            };

            await PersistentClient.QueueRequestAsync(httprequest);
        }

        public async Task UpdateQueuedMessageTenantIDAsync(string token)
        {
            await PersistentClient.UpdateQueuedMessageTenantIDAsync(token);
        }
    }
}
