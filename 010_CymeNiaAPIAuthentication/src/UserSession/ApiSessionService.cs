/*
 * Keeps the current access and refresh tokens in memory and hands out the access token until it is
 * within ten seconds of expiry, then refreshes it through the authentication API. Expiry is
 * measured by a stopwatch that restarts whenever a new lifetime is stored. Refreshes run under
 * their own lock, and GetUserCredentialsAsync holds a second lock so that concurrent callers wait
 * for one check-and-refresh instead of each starting one. When a refresh fails, registered
 * restorers are tried in order. If none succeeds and the failure was not a network error,
 * SessionExpired is raised.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.Threading;

using CymeNia.API.Authentication.Interfaces;

namespace CymeNia.API.Authentication.UserSession
{
    [UsedImplicitly]
    public class ApiSessionService : IApiSessionService
    {
        [NotNull]
        private readonly IAuthenticationApiService _authenticationApiService;

        /// <summary>
        /// Serializes GetUserCredentialsAsync so that only one caller at a time checks expiry and
        /// refreshes.
        /// </summary>
        [NotNull]
        private readonly IAsyncResourceLocker _getUserCredentialsLocker;

        /// <summary>
        /// Separate lock around TryRefreshAccessTokenAsync, which RefreshAccessTokenAsync reaches
        /// without taking the credentials lock.
        /// </summary>
        [NotNull]
        private readonly IAsyncResourceLocker _refreshAccessTokenLocker;

        /// <summary>
        /// Restorers in the order they were added; they are tried one by one until one succeeds.
        /// </summary>
        [NotNull]
        private readonly ICollection<IRefreshTokenRestorer> _refreshTokenRestorers;

        [CanBeNull]
        private string _accessToken;

        /// <summary>
        /// Safety margin: a token is treated as expired this long before its stated lifetime ends.
        /// </summary>
        [NotNull]
        private static readonly TimeSpan CheckAccessTokenExpirationBufferTime = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Setting the lifetime also restarts the stopwatch, so elapsed time counts from the moment
        /// the current token was stored.
        /// </summary>
        private TimeSpan AccessTokenLifetime
        {
            get => _accessTokenLifetime;
            set 
            {
                _accessTokenLifetime = value;
                _accessTokenLifetimeStopwatch.Restart();
            }
        }
        private TimeSpan _accessTokenLifetime;

        [NotNull]
        private readonly Stopwatch _accessTokenLifetimeStopwatch;

        [CanBeNull]
        private string _refreshToken;

        /// <summary>
        /// Example: with a lifetime of 3598 s and 3590 s elapsed the session is expired, because
        /// 3590 &gt;= 3588. A zero lifetime gives a threshold of -10 s, which is always reached, so
        /// the next request refreshes.
        /// </summary>
        private bool IsSessionExpired
            => _accessTokenLifetimeStopwatch.Elapsed >= AccessTokenLifetime - CheckAccessTokenExpirationBufferTime;

        /// <summary>
        /// Built anew on each read from the access token held at that moment.
        /// </summary>
        [NotNull]
        private GetUserCredentialsResult GetUserCredentialsResult
            => GetUserCredentialsResult.CreateSuccessful(_accessToken);

        public event EventHandler SessionExpired;

        public event EventHandler<AccessTokenRefreshedEventArgs> AccessTokenRefreshed;

        public ApiSessionService(
            [NotNull] IAuthenticationApiService authenticationApiService)
        {
            _authenticationApiService = authenticationApiService;
            _getUserCredentialsLocker = new AsyncResourceLocker();
            _refreshAccessTokenLocker = new AsyncResourceLocker();
            _accessTokenLifetimeStopwatch = new Stopwatch();
            _refreshTokenRestorers = new List<IRefreshTokenRestorer>();
        }

        public void SetCredentials(string refreshToken)
        {
            // Stores an empty access token with a zero lifetime, so the first
            // GetUserCredentialsAsync treats the session as expired and refreshes with this
            // refresh token.
            RefreshSessionInfo(string.Empty, refreshToken, TimeSpan.Zero);
        }

        public void SetCredentials(string accessToken, string refreshToken, TimeSpan accessTokenLifetime)
        {
            RefreshSessionInfo(accessToken, refreshToken, accessTokenLifetime);
        }

        public async Task<GetUserCredentialsResult> GetUserCredentialsAsync()
        {
            using (await _getUserCredentialsLocker.GetAccessAsync(default(CancellationToken)))
            {
                if (!IsSessionExpired)
                {
                    return GetUserCredentialsResult;
                }

                // A failed refresh has already tried the restorers and, unless it failed with a
                // network error, raised SessionExpired before this result is mapped.
                var response = await TryRefreshAccessTokenAsync();

                return response.IsSuccessful
                    ? GetUserCredentialsResult
                    : GetUserCredentialsResult.CreateUnsuccessful(CreateFrom(response));
            }
        }

        /// <summary>
        /// Forces a refresh regardless of expiry. The outcome is not returned; it shows only in the
        /// stored tokens and in the events raised.
        /// </summary>
        public async Task RefreshAccessTokenAsync()
        {
            await TryRefreshAccessTokenAsync();
        }

        public void AddRefreshTokenRestorer(IRefreshTokenRestorer restorer)
        {
            _refreshTokenRestorers.Add(restorer);
        }

        /// <summary>
        /// Sends the stored refresh token. On success it stores the new tokens and raises
        /// AccessTokenRefreshed with the refresh token now held.
        /// </summary>
        private async Task<AuthenticationApiService.AuthenticationResponse> TryRefreshAccessTokenAsync()
        {
            using (await _refreshAccessTokenLocker.GetAccessAsync(default(CancellationToken)))
            {
                var response = await _authenticationApiService.RefreshAccessTokenAsync(_refreshToken);
                if (!response.IsSuccessful)
                {
                    // On failure the stored tokens stay unchanged unless a restorer succeeds. If
                    // none succeeds, a network error is returned as received and keeps the session.
                    var restoredResponse = await TryRestoreRefreshTokenAsync();
                    if (restoredResponse.IsSuccessful)
                    {
                        return restoredResponse;
                    }
                    if (response.IsNetworkError)
                    {
                        return response;
                    }
                    // Reached for server rejections and unknown failures. The returned value is
                    // the last restorer's failure, or the generic unsuccessful response when no
                    // restorer is registered.
                    SessionExpired.RaiseEvent(this);
                    return restoredResponse;
                }

                // Stored before the event is raised, so the event arguments carry the new refresh
                // token taken from _refreshToken.
                RefreshSessionInfo(response);

                AccessTokenRefreshed.RaiseEvent(this, new AccessTokenRefreshedEventArgs(_refreshToken));

                return response;
            }
        }

        /// <summary>
        /// Starts from a generic failure, so an empty restorer list maps to Unknown. The first
        /// successful restorer's tokens are stored, and later restorers are not called.
        /// </summary>
        private async Task<AuthenticationApiService.AuthenticationResponse> TryRestoreRefreshTokenAsync()
        {
            var response = AuthenticationApiService.AuthenticationResponse.CreateUnsuccessful(false, false);
            foreach (var restorer in _refreshTokenRestorers)
            {
                response = await restorer.RestoreRefreshTokenAsync();

                if (response.IsSuccessful)
                {
                    RefreshSessionInfo(response);
                    return response;
                }
            }

            return response;
        }

        private void RefreshSessionInfo(
            AuthenticationApiService.AuthenticationResponse authenticationResponse)
        {
            RefreshSessionInfo(
                authenticationResponse.AccessToken,
                authenticationResponse.RefreshToken,
                authenticationResponse.AccessTokenLifetime);
        }

        /// <summary>
        /// Assigns all three values together. The lifetime goes through the property so that the
        /// expiry stopwatch restarts.
        /// </summary>
        private void RefreshSessionInfo(
            [CanBeNull] string accessToken,
            [CanBeNull] string refreshToken,
            TimeSpan accessTokenLifetime)
        {
            _accessToken = accessToken;
            _refreshToken = refreshToken;
            AccessTokenLifetime = accessTokenLifetime;
        }

        /// <summary>
        /// Invalid credentials is checked before network error, so a response with both flags maps
        /// to InvalidCredentials; a failure with neither flag maps to Unknown.
        /// </summary>
        [Pure]
        private GetUserCredentialsStatus CreateFrom(AuthenticationApiService.AuthenticationResponse authResponse)
        {
            if (authResponse.IsSuccessful)
            {
                return GetUserCredentialsStatus.Successful;
            }

            if (authResponse.IsInvalidCredentialsError)
            {
                return GetUserCredentialsStatus.InvalidCredentials;
            }

            if (authResponse.IsNetworkError)
            {
                return GetUserCredentialsStatus.NetworkError;
            }

            return GetUserCredentialsStatus.Unknown;
        }
    }
}
