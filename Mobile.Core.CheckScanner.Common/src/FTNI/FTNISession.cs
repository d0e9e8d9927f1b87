/*
 * Secure-store record that holds only the session token and converts to and from JSON text through
 * the ISecureData methods.
 */
using Mobile.Core.DL;
using Newtonsoft.Json;

namespace Mobile.Core.CheckScanner.Common.FTNI
{
    public class FTNISession : ISecureData
    {
        public string Token { get; set; }

        public string ToSecData()
        {
            return JsonConvert.SerializeObject(this);
        }

        public void FromSecData(string dataString)
        {
            var session = JsonConvert.DeserializeObject<FTNISession>(dataString);
            Token = session.Token;
        }
    }
}
