/*
 * Kinds of tokens handled: access, refresh and push tokens.
 */
namespace Mobile.Core.SAL
{
    public enum TokenType
    {
        AccessToken,
        RefreshToken,
        PushToken
    }
}
