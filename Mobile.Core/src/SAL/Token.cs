/*
 * Holds an access or refresh token with its user, tenant, request and expiry times, and two
 * optional identifiers. It implements ISecureData by turning itself into compact JSON with
 * ToSecData and copying every property back from such JSON with FromSecData. The static factories
 * fix Type to AccessToken or RefreshToken and pass their arguments on to the matching constructor.
 */
using Mobile.Core.DL;

using Newtonsoft.Json;

using System;

namespace Mobile.Core.SAL
{
	public class Token : ISecureData
	{
		public string UserName { get; set; }
		public DateTime? RequestedDate { get; set; }
		public DateTime? ExpirationDate { get; set; }
		public string Value { get; set; }
		public string TenantId { get; set; }
		public virtual TokenType Type { get; set; }
		public string SolleVikId { get; set; }
		public string Id { get; set; }

		public Token()
		{
		}

		public Token(TokenType type)
		{
			Type = type;
		}

		/// <summary>
		/// Chained to the parameterless constructor; Id and SolleVikId stay null here.
		/// </summary>
		public Token(string userName, string value, DateTime requested, DateTime expires, string tenantId, TokenType type)
			: this()
		{
			this.UserName = userName;
			this.RequestedDate = requested;
			this.ExpirationDate = expires;
			this.Value = value;
			this.Type = type;
			this.TenantId = tenantId;
		}

		/// <summary>
		/// Same as the six-argument constructor, but also sets Id and SolleVikId.
		/// </summary>
		public Token(string userName, string value, DateTime requested, DateTime expires, string tenantId, TokenType type, string id, string solleVikId)
	: this()
		{
			this.UserName = userName;
			this.RequestedDate = requested;
			this.ExpirationDate = expires;
			this.Value = value;
			this.Type = type;
			this.TenantId = tenantId;
			this.Id = id;
			this.SolleVikId = solleVikId;
		}

		/// <summary>
		/// The factories take tenantId before the two dates, while the constructors take it after
		/// them, so arguments must be reordered when switching between the two.
		/// </summary>
		public static Token NewAccessToken(string userName, string value, string tenantId, DateTime requested, DateTime expires)
		{
			return new Token(userName, value, requested, expires, tenantId, TokenType.AccessToken);
		}
		public static Token NewAccessToken(string userName, string value, string tenantId, DateTime requested, DateTime expires, string id, string solleVikId)
		{
			return new Token(userName, value, requested, expires, tenantId, TokenType.AccessToken, id, solleVikId);
		}

		public static Token NewRefreshToken(string userName, string value, string tenantId, DateTime requested, DateTime expires)
		{
			return new Token(userName, value, requested, expires, tenantId, TokenType.RefreshToken);
		}
		public static Token NewRefreshToken(string userName, string value, string tenantId, DateTime requested, DateTime expires, string id, string solleVikId)
		{
			return new Token(userName, value, requested, expires, tenantId, TokenType.RefreshToken, id, solleVikId);
		}

		public string ToSecData()
		{
			// Serializes every public property, including Value, on one line with no indentation.
			return JsonConvert.SerializeObject(this, Formatting.None);
		}

		public void FromSecData(string dataString)
		{
			// A JSON null yields a null tempToken, and the copy below then throws.
			Token tempToken = JsonConvert.DeserializeObject<Token>(dataString);
			// Properties are copied onto this instance rather than replacing it, so existing
			// references to the object see the restored values.
			this.UserName = tempToken.UserName;
			this.RequestedDate = tempToken.RequestedDate;
			this.ExpirationDate = tempToken.ExpirationDate;
			this.TenantId = tempToken.TenantId;
			this.Value = tempToken.Value;
			this.Type = tempToken.Type;
			this.Id = tempToken.Id;
			this.SolleVikId = tempToken.SolleVikId;
		}
	}
}
