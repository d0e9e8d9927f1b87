/*
 * A bus message carrying an OAuthEventType as content plus a username, which defaults to an empty
 * string rather than null.
 */
namespace Mobile.Core.Bus
{
    public class OAuthEvent : GenericTinyMessage<OAuthEventType>
    {
        public string Username { get; set; }

        public OAuthEvent(object sender, OAuthEventType type, string username = "")
            : base(sender, type)
        {
            Username = username;
        }
    }
}
