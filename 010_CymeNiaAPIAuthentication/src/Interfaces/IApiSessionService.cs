/*
 * Contract for the object that holds the current tokens, hands out an access token that is still
 * valid, and refreshes it on demand. It reports refreshes and session loss through events.
 */
using System;
using System.Threading.Tasks;

using CymeNia.API.Authentication.UserSession;

namespace CymeNia.API.Authentication.Interfaces
{
    public interface IApiSessionService
    {
        event EventHandler SessionExpired;

        event EventHandler<AccessTokenRefreshedEventArgs> AccessTokenRefreshed;

        void SetCredentials(string refreshToken);

        void SetCredentials(string accessToken, string refreshToken, TimeSpan accessTokenLifetime);

        Task<GetUserCredentialsResult> GetUserCredentialsAsync();

        Task RefreshAccessTokenAsync();

        void AddRefreshTokenRestorer(IRefreshTokenRestorer restorer);
    }
}
