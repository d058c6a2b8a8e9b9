/*
 * Obtains tokens from a configured authentication server and turns each answer into an
 * AuthenticationResponse. The two public sign-in methods only build form fields and pass them to
 * AuthenticateAsync. RefreshAccessTokenAsync repeats the same post-and-parse sequence inline,
 * adding a scope check and a timing correction. Every call creates its own HttpClient on the
 * configured base address and posts to the token endpoint. On success, claims are read either from
 * the returned id token or, when none came back, from the user-info endpoint using the new access
 * token. Server rejections, empty tokens and missing claims become unsuccessful responses, and
 * exceptions accepted by the catch filter are logged and reported as network errors.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using System.Security.Claims;

using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Common.Serializers;

using CymeNia.API.Authentication.AuthenticationApiService.DataContracts;
using CymeNia.API.Authentication.Interfaces;

namespace CymeNia.API.Authentication.AuthenticationApiService
{
    public class AuthenticationApiService : IAuthenticationApiService
    {
        /// <summary>
        /// Relative paths that resolve against AuthServiceUri, the base address
        /// CreateAuthServiceClient puts on every client.
        /// </summary>
        private const string AuthTokenEndpoint = "connect/token";
        private const string UserInfoEndpoint = "connect/userinfo";
        /// <summary>
        /// Used both as the form field that carries the requested scopes and as the claim type
        /// searched for in the access token.
        /// </summary>
        private const string ScopeClaimType = "scope";
        /// <summary>
        /// Scheme placed in the Authorization header when the user-info endpoint is called with an
        /// access token.
        /// </summary>
        private const string TokenType = "Bearer";

        /// <summary>
        /// Error code in the server's JSON failure body that marks bad credentials. It is compared
        /// exactly, so any other code or casing becomes a generic failure.
        /// </summary>
        private const string InvalidGrantErrorMessage = "invalid_grant";

        [NotNull]
        private readonly IAuthenticationApiServiceConfiguration _configuration;

        [NotNull]
        private readonly IJsonSerializer _jsonSerializer;

        public AuthenticationApiService(
            [NotNull] IAuthenticationApiServiceConfiguration configuration,
            IJsonSerializer jsonSerializer)
        {
            _configuration = configuration;
            _jsonSerializer = jsonSerializer;
        }

        /// <summary>
        /// Password grant: sends the user's name and password together with this client's id,
        /// secret and required scope.
        /// </summary>
        public async Task<AuthenticationResponse> AuthenticateWithUsernameAndPasswordAsync(
            string username,
            string password)
        {
            return await AuthenticateAsync(new Dictionary<string, string>
            {
                {"grant_type", "password"},
                {"username", username},
                {"password", password},
                {"client_id", _configuration.ClientId },
                {"client_secret", _configuration.ClientSecret },
                { ScopeClaimType, _configuration.RequiredScope }
            });
        }

        /// <summary>
        /// Exchanges an authorization code for tokens. The redirect_uri field is the configured
        /// single sign-on redirect address, converted to a string.
        /// </summary>
        public async Task<AuthenticationResponse> AuthenticateWithAuthorizationCodeAsync(string authorizationCode)
        {
            return await AuthenticateAsync(new Dictionary<string, string>
            {
                {"grant_type", "authorization_code"},
                {"code", authorizationCode},
                {"response_type", "token id_token"},
                {"client_id", _configuration.ClientId },
                {"client_secret", _configuration.ClientSecret },
                { ScopeClaimType, _configuration.RequiredScope },
                {"redirect_uri", _configuration.SingleSignOnRedirectUri.ToString() }
            });
        }

        /// <summary>
        /// Exchanges a refresh token for new tokens. Unlike AuthenticateAsync, it rejects access
        /// tokens that lack any required scope, and it shortens the reported lifetime by the time
        /// the request took.
        /// </summary>
        public async Task<AuthenticationResponse> RefreshAccessTokenAsync(string refreshToken)
        {
            try
            {
                using (var httpClient = CreateAuthServiceClient())
                {
                    // Started just before the POST and stopped right after it returns, so the
                    // elapsed time covers only the token request round trip.
                    var requestTimeStopwatch = Stopwatch.StartNew();
                    var response = await httpClient.PostAsync(AuthTokenEndpoint,
                        new FormUrlEncodedContent(
                            new Dictionary<string, string>
                            {
                                {"grant_type", "refresh_token"},
                                {"refresh_token", refreshToken},
                                {"client_id", _configuration.ClientId },
                                {"client_secret", _configuration.ClientSecret },
                                {ScopeClaimType, _configuration.RequiredScope }
                            }));
                    requestTimeStopwatch.Stop();

                    // A non-success status is parsed as an error body. Only the invalid_grant code
                    // sets the credentials flag; any other code gives a plain unsuccessful
                    // response.
                    if (!response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();

                        var errorResponse = _jsonSerializer.Deserialize<AuthErrorResponseDataContract>(responseContent);

                        return AuthenticationResponse.CreateUnsuccessful(
                            isNetworkError: false,
                            isInvalidCredentialsError: errorResponse.Error == InvalidGrantErrorMessage);
                    }

                    var rawResponse = await response.Content.ReadAsStringAsync();

                    var tokenResponse = _jsonSerializer.Deserialize<CreateAccessTokenResponseDataContract>(rawResponse);
                    // A missing body or an empty access token counts as failure even when the
                    // status was successful.
                    if (string.IsNullOrEmpty(tokenResponse?.AccessToken))
                    {
                        return AuthenticationResponse.CreateUnsuccessful(isNetworkError: false, isInvalidCredentialsError: false);
                    }

                    // The access token is parsed as a JWT only to read its scope claims. A token
                    // missing any configured scope is refused before claims are fetched.
                    if (!CheckIfAccessTokenHasRequiredScopes(tokenResponse.AccessToken))
                    {
                        return AuthenticationResponse.CreateUnsuccessful(isNetworkError: false, isInvalidCredentialsError: false);
                    }
                    
                    // Claims come from the id token when one was returned, otherwise from the
                    // user-info endpoint on this same client; null means that lookup failed.
                    var claims = await ReadClaimsAsync(httpClient, tokenResponse);

                    if (claims == null)
                    {
                        return AuthenticationResponse.CreateUnsuccessful(isNetworkError: false, isInvalidCredentialsError: false);
                    }
                    
                    // Expiry is counted from before the request. Example: expires_in 3600 with a
                    // 2-second round trip gives a lifetime of 3598 seconds.
                    var accessTokenLifetime = TimeSpan.FromSeconds(tokenResponse.ExpiresInSeconds) - requestTimeStopwatch.Elapsed;

                    return AuthenticationResponse.CreateSuccessful(tokenResponse.AccessToken,
                        accessTokenLifetime,
                        tokenResponse.RefreshToken,
                        claims);
                }
            }
            catch (Exception e) when (e.IsCatchableExceptionType())
            {
                // Only exceptions accepted by IsCatchableExceptionType reach this point; they are
                // logged and reported as a network error with the credentials flag false.
                LoggerContext.Current.LogError("Failed to send refresh access token request.", e);
                return AuthenticationResponse.CreateUnsuccessful(isNetworkError: true, isInvalidCredentialsError: false);
            }
        }

        /// <summary>
        /// Shared path for the password and authorization-code grants. It posts the given fields
        /// URL-encoded and maps failures the same way as RefreshAccessTokenAsync, but it performs
        /// no scope check and reports expires_in unchanged as the lifetime.
        /// </summary>
        private async Task<AuthenticationResponse> AuthenticateAsync(IDictionary<string, string> requestParams)
        {
            try
            {
                using (var httpClient = CreateAuthServiceClient())
                {
                    var response = await httpClient.PostAsync(AuthTokenEndpoint, new FormUrlEncodedContent(requestParams));

                    if (!response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();

                        var errorResponse = _jsonSerializer.Deserialize<AuthErrorResponseDataContract>(responseContent);

                        return AuthenticationResponse.CreateUnsuccessful(
                            isNetworkError: false,
                            isInvalidCredentialsError: errorResponse.Error == InvalidGrantErrorMessage);
                    }

                    var rawResponse = await response.Content.ReadAsStringAsync();
                    var getTokenResponse = _jsonSerializer.Deserialize<CreateAccessTokenResponseDataContract>(rawResponse);

                    // A null deserialized body and an empty access token are both treated as an
                    // unknown failure rather than as a credentials error.
                    if (string.IsNullOrEmpty(getTokenResponse?.AccessToken))
                    {
                        return AuthenticationResponse.CreateUnsuccessful(isNetworkError: false, isInvalidCredentialsError: false);
                    }

                    var claims = await ReadClaimsAsync(httpClient, getTokenResponse);

                    if (claims == null)
                    {
                        return AuthenticationResponse.CreateUnsuccessful(isNetworkError: false, isInvalidCredentialsError: false);
                    }

                    // Taken straight from expires_in: 3600 becomes one hour, with no allowance for
                    // the time the request took.
                    var accessTokenLifetime = TimeSpan.FromSeconds(getTokenResponse.ExpiresInSeconds);

                    return AuthenticationResponse.CreateSuccessful(getTokenResponse.AccessToken,
                        accessTokenLifetime,
                        getTokenResponse.RefreshToken,
                        claims);
                }
            }
            catch (Exception e) when (e.IsCatchableExceptionType())
            {
                // Same mapping as in the refresh path: the exception is logged, and a
                // network-error response is returned instead of the exception being rethrown.
                LoggerContext.Current.LogError("Failed to send authentication request.", e);
                return AuthenticationResponse.CreateUnsuccessful(isNetworkError: true, isInvalidCredentialsError: false);
            }
        }

        /// <summary>
        /// Each call gets a fresh client that the caller disposes. The Authorization header later
        /// set by GetClaimsAsync therefore stays on that one client.
        /// </summary>
        [NotNull]
        [Pure]
        private HttpClient CreateAuthServiceClient()
        {
            return new HttpClient { BaseAddress = _configuration.AuthServiceUri };
        }

        /// <summary>
        /// Returns true only when every space-separated entry of RequiredScope appears as the value
        /// of some scope claim in the token. Example: RequiredScope "api profile" passes when the
        /// token has scope claims api and profile, and fails when it has only api.
        /// </summary>
        private bool CheckIfAccessTokenHasRequiredScopes([NotNull] string accessToken)
        {
            var jwtSecurityToken = new JwtSecurityTokenHandler().ReadJwtToken(accessToken);
            var requiredScopes = _configuration.RequiredScope.Split(' ');
            // Each value is compared whole, so one claim holding "api profile" would not satisfy a
            // required scope of api.
            var accessTokenScopes = jwtSecurityToken.Claims.Where(c => c.Type == ScopeClaimType).Select(c => c.Value).ToList();

            return requiredScopes.All(s => accessTokenScopes.Contains(s));
        }

        /// <summary>
        /// Prefers the id token because it needs no extra request. A null or empty id token
        /// triggers the user-info call, whose null result the callers treat as failure.
        /// </summary>
        private async Task<IReadOnlyCollection<Claim>> ReadClaimsAsync(HttpClient httpClient, CreateAccessTokenResponseDataContract tokenResponse)
        {
            return !string.IsNullOrEmpty(tokenResponse.IdToken)
                ? ParseClaims(tokenResponse.IdToken)
                : await GetClaimsAsync(httpClient, tokenResponse.AccessToken);
        }

        [NotNull]
        private async Task<IReadOnlyCollection<Claim>> GetClaimsAsync(HttpClient httpClient, string accessToken)
        {
            // Attaches the new access token as a bearer credential to the client's default headers
            // before the user-info request.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(TokenType, accessToken);

            var response = await httpClient.GetAsync(UserInfoEndpoint);

            // A non-success status yields null, which both callers turn into an unsuccessful
            // response.
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            var rawResponse = await response.Content.ReadAsStringAsync();
            var getUserInfoDataContract = _jsonSerializer.Deserialize<GetUserInfoResponseDataContract>(rawResponse);

            return GetClaimsFrom(getUserInfoDataContract);
        }

        /// <summary>
        /// Adds a claim only for each non-empty field, using the same ClaimNames constants that
        /// name the JSON members. Each id that is present also brings its matching name claim, with
        /// an empty string when the name is null; a name without its id is dropped. Example:
        /// user_type_id 3 with no name yields user_type_id=3 and user_type_name empty.
        /// </summary>
        [NotNull]
        [Pure]
        private static IReadOnlyCollection<Claim> GetClaimsFrom([NotNull] GetUserInfoResponseDataContract getUserInfoDataContract)
        {
            var claims = new List<Claim>();

            if (!string.IsNullOrEmpty(getUserInfoDataContract.Subject))
            {
                claims.Add(new Claim(ClaimNames.Subject, getUserInfoDataContract.Subject));
            }

            if (!string.IsNullOrEmpty(getUserInfoDataContract.PreferredUsername))
            {
                claims.Add(new Claim(ClaimNames.PreferredUsername, getUserInfoDataContract.PreferredUsername));
            }

            if (!string.IsNullOrEmpty(getUserInfoDataContract.UserTypeId))
            {
                claims.Add(new Claim(ClaimNames.UserTypeId, getUserInfoDataContract.UserTypeId));

                var userType = getUserInfoDataContract.UserTypeName ?? string.Empty;
                claims.Add(new Claim(ClaimNames.UserTypeName, userType));
            }

            if (!string.IsNullOrEmpty(getUserInfoDataContract.ManagementCompanyId))
            {
                claims.Add(new Claim(ClaimNames.ManagementCompanyId, getUserInfoDataContract.ManagementCompanyId));

                var managementCompany = getUserInfoDataContract.ManagementCompanyName ?? string.Empty;
                claims.Add(new Claim(ClaimNames.ManagementCompanyName, managementCompany));
            }

            if (!string.IsNullOrEmpty(getUserInfoDataContract.UnitOccupancyId))
            {
                claims.Add(new Claim(ClaimNames.UnitOccupancyId, getUserInfoDataContract.UnitOccupancyId));

                var unitOccupancy = getUserInfoDataContract.UnitOccupancyName ?? string.Empty;
                claims.Add(new Claim(ClaimNames.UnitOccupancyName, unitOccupancy));
            }

            if (!string.IsNullOrEmpty(getUserInfoDataContract.PhysicalUnitId))
            {
                claims.Add(new Claim(ClaimNames.PhysicalUnitId, getUserInfoDataContract.PhysicalUnitId));

                var physicalUnit = getUserInfoDataContract.PhysicalUnitName ?? string.Empty;
                claims.Add(new Claim(ClaimNames.PhysicalUnitName, physicalUnit));
            }

            if (!string.IsNullOrEmpty(getUserInfoDataContract.PropertyId))
            {
                claims.Add(new Claim(ClaimNames.PropertyId, getUserInfoDataContract.PropertyId));

                var property = getUserInfoDataContract.PropertyName ?? string.Empty;
                claims.Add(new Claim(ClaimNames.PropertyName, property));
            }

            return claims;
        }

        /// <summary>
        /// Returns every claim in the id token as parsed, without renaming or filtering. Any
        /// exception ReadJwtToken throws for malformed input propagates to the calling method's
        /// exception filter.
        /// </summary>
        [NotNull]
        [Pure]
        private static IReadOnlyCollection<Claim> ParseClaims([NotNull] string idToken)
        {
            var jwtSecurityToken = new JwtSecurityTokenHandler().ReadJwtToken(idToken);
            return jwtSecurityToken.Claims.ToList();
        }
    }
}
