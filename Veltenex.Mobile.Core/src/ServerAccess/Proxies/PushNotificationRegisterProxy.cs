/*
 * Registers the device for push notifications. It serializes the request to JSON and queues it as
 * a POST to a registration endpoint under Constants.CBMBaseUrl rather than the configured base
 * URL, using the persistent client.
 */
using System.Threading.Tasks;

using Newtonsoft.Json;

using Mobile.Core.DL;

using Veltenex.Mobile.Core.Entities.Request;

using System.Net.Http;

namespace Veltenex.Mobile.Core.ServerAccess.Proxies
{
    public class PushNotificationRegisterProxy : SMBaseProxy
    {
        private const string FirebaseTokenEndpoint = "/cbmapi/Registration/RegisterUser";

        public PushNotificationRegisterProxy()
        {

        }
        public async Task RegisterFirebaseTokenDeviceAsync(PushSystemRegisterRequest pushSystemRegisterRequest)
        {
            QueuableHttpMessage queuableHttpMessage = new QueuableHttpMessage(Constants.CBMBaseUrl + FirebaseTokenEndpoint, HttpMethod.Post)
            {
                Body = JsonConvert.SerializeObject(pushSystemRegisterRequest)
            };

            await this.PersistentClient.QueueRequestAsync(queuableHttpMessage);
        }
    }
}
