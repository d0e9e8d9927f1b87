/*
 * Carries a push token together with the session id, username and company id.
 */
namespace Veltenex.Mobile.Core.Entities.Request;

public class PushSystemRegisterRequest
{
    public string PushToken { get; set; }
    public string SessionId { get; set; }
    public string Username { get; set; }
    public string CompanyId { get; set; }
}
