// The login answer. The company's API address comes as the "redirectUrl" claim of the JWT.
using System.Text;
using Newtonsoft.Json.Linq;

namespace Veltenex.Mobile.Core.Entities;

public class LoginData
{
    private const string RedirectUrlClaim = "redirectUrl";

    public LoginData(string jwt, string message)
    {
        Jwt = jwt;
        RedirectUrl = ReadClaim(jwt, RedirectUrlClaim);
    }

    public string Jwt { get; }
    public string RedirectUrl { get; }

    // Reads a claim from the JWT payload (second, base64url-encoded part); null when absent.
    private static string ReadClaim(string jwt, string claim)
    {
        var parts = jwt?.Split('.');
        if (parts == null || parts.Length < 2)
        {
            return null;
        }

        var payload = parts[1].Replace('-', '+').Replace('_', '/');
        payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
        return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))[claim]?.ToString();
    }
}
