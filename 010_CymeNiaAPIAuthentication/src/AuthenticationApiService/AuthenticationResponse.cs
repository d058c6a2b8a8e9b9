/*
 * Immutable outcome of an authentication or refresh request, created only through the two factory
 * methods. A successful instance carries the access token, its lifetime, the refresh token and the
 * claims, with both error flags false. An unsuccessful one leaves the tokens and claims null and
 * the lifetime zero, and IsNetworkError and IsInvalidCredentialsError describe the cause.
 */
using System;
using System.Collections.Generic;

using System.Security.Claims;
using CymeNia.Common.Annotations;

namespace CymeNia.API.Authentication.AuthenticationApiService
{
    public sealed class AuthenticationResponse
    {
        public bool IsSuccessful { get; }
        public bool IsNetworkError { get; }
        public bool IsInvalidCredentialsError { get; }
        [CanBeNull]
        public string AccessToken { get; }
        public TimeSpan AccessTokenLifetime { get; }
        [CanBeNull]
        public string RefreshToken { get; }

        [CanBeNull]
        public IReadOnlyCollection<Claim> Claims { get; }

        /// <summary>
        /// Private so that every instance comes from a factory; the optional parameters supply the
        /// null and zero values that failures need.
        /// </summary>
        private AuthenticationResponse(bool isSuccessful,
            bool isNetworkError,
            bool isInvalidCredentialsError,
            string accessToken = null,
            TimeSpan accessTokenLifetime = default(TimeSpan),
            string refreshToken = null,
            IReadOnlyCollection<Claim> claims = null)
        {
            IsSuccessful = isSuccessful;
            IsNetworkError = isNetworkError;
            IsInvalidCredentialsError = isInvalidCredentialsError;
            AccessToken = accessToken;
            AccessTokenLifetime = accessTokenLifetime;
            RefreshToken = refreshToken;
            Claims = claims;
        }

        [NotNull]
        [Pure]
        public static AuthenticationResponse CreateSuccessful(
            string accessToken,
            TimeSpan accessTokenLifetime,
            string refreshToken,
            IReadOnlyCollection<Claim> claims)
        {
            // IsSuccessful is true here and never true from CreateUnsuccessful, so callers can
            // rely on it alone to tell the two kinds apart.
            return new AuthenticationResponse(true, false, false, accessToken, accessTokenLifetime, refreshToken, claims);
        }

        [NotNull]
        [Pure]
        public static AuthenticationResponse CreateUnsuccessful(
            bool isNetworkError,
            bool isInvalidCredentialsError)
        {
            // Both flags may be false at once, which the session service maps to the Unknown
            // status.
            return new AuthenticationResponse(false, isNetworkError, isInvalidCredentialsError);
        }
    }
}
