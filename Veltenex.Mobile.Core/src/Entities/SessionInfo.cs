// The logged-in session, kept as JSON in the secure store under Constants.SessionKey.
using Mobile.Core.DL;
using Newtonsoft.Json;

namespace Veltenex.Mobile.Core.Entities;

public class SessionInfo : ISecureData
{
    // The JWT sent as the bearer token.
    public string SessionId { get; set; }
    public string Username { get; set; }
    public string CompanyId { get; set; }

    // Base address of the company's API, ending in "/"; endpoints are appended to it.
    public string RedirectUrl { get; set; }

    public string ToSecData()
    {
        return JsonConvert.SerializeObject(this);
    }

    public void FromSecData(string dataString)
    {
        var session = JsonConvert.DeserializeObject<SessionInfo>(dataString);
        SessionId = session.SessionId;
        Username = session.Username;
        CompanyId = session.CompanyId;
        RedirectUrl = session.RedirectUrl;
    }
}
