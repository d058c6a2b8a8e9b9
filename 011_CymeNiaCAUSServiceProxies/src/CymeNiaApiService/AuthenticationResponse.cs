/*
 * Holds the read-only outcome of an authentication attempt. The private constructor leaves the two
 * factory methods as the only way to build one: success carries the given tokens and claims, and
 * failure records only whether a network error caused it.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService
{
	public sealed class AuthenticationResponse
	{
		private AuthenticationResponse(bool isSuccessful, bool isNetworkError, string accessToken = null, string refreshToken = null, IReadOnlyCollection<Claim> claims = null)
		{
			IsSuccessful = isSuccessful;
			IsNetworkError = isNetworkError;
			AccessToken = accessToken;
			RefreshToken = refreshToken;
			Claims = claims;
		}

		public static AuthenticationResponse CreateSuccessful(string accessToken, string refreshToken, IReadOnlyCollection<Claim> claims)
			=> new AuthenticationResponse(true, false, accessToken, refreshToken, claims);

		/// <summary>
		/// On failure AccessToken, RefreshToken and Claims stay null, so callers should check
		/// IsSuccessful before reading them.
		/// </summary>
		public static AuthenticationResponse CreateUnsuccessful(bool isNetworkError)
			=> new AuthenticationResponse(false, isNetworkError);

		public bool IsSuccessful { get; }
		public bool IsNetworkError { get; }
		public string AccessToken { get; }
		public string RefreshToken { get; }
		public IReadOnlyCollection<Claim> Claims { get; }
	}
}
