/*
 * OAuth event kinds in the bus namespace: Login and Logout.
 */
namespace Mobile.Core.Bus
{
    public enum OAuthEventType
    {
        Login,
        Logout
    }
}
