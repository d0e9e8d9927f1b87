using Mobile.Core.DL;
using Newtonsoft.Json;

namespace Veltenex.Mobile.Core.Entities;

/// <summary>
/// The logged-in session, kept as JSON in the secure store under Constants.SessionKey.
/// </summary>
public class SessionInfo : ISecureData
{
    /// <summary>
    /// The JWT sent as the bearer token.
    /// </summary>
    public string SessionId { get; set; }
    public string Username { get; set; }
    public string CompanyId { get; set; }

    /// <summary>
    /// Base address of the company's API, ending in "/"; endpoints are appended to it.
    /// </summary>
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
