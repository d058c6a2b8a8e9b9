using System;
using System.Threading.Tasks;
using CymeNia.CAUS.DeviceIdentification.Authentication;
using CymeNia.CAUS.ServiceProxies;
using CymeNia.Common.Annotations;
using CymeNia.Common.Logger;
using CymeNia.SharedCredentials;
using CymeNia.UniversalInstaller.Foundation.Interfaces;

namespace CymeNia.UniversalInstaller.Foundation.UserSession
{
    /// <summary>
    /// Resumes the session of the other CymeNia applications from the refresh token they share, so
    /// the product API client holds an access token before its first call.
    /// </summary>
    [UsedImplicitly]
    public class UserSessionService : IUserSessionService
    {
        private readonly ICymeNiaApiService _cymeNiaApiService;
        private readonly ICymeNiaSharedCredentialsStorage _cymeNiaSharedCredentialsStorage;
        private readonly IDeviceUserInfoBuilder _deviceUserInfoBuilder;

        public UserSessionService(ICymeNiaApiService cymeNiaApiService,
                                  ICymeNiaSharedCredentialsStorage cymeNiaSharedCredentialsStorage,
                                  IDeviceUserInfoBuilder deviceUserInfoBuilder)
        {
            _cymeNiaApiService = cymeNiaApiService;
            _cymeNiaSharedCredentialsStorage = cymeNiaSharedCredentialsStorage;
            _deviceUserInfoBuilder = deviceUserInfoBuilder;
        }

        public bool CanRestoreSession => _cymeNiaSharedCredentialsStorage.TryGetApiRefreshToken(out _);

        /// <summary>
        /// The API client's own event: a refused refresh, here or on any later call, raises it.
        /// </summary>
        public event EventHandler SessionExpired
        {
            add { _cymeNiaApiService.SessionExpired += value; }
            remove { _cymeNiaApiService.SessionExpired -= value; }
        }

        /// <summary>
        /// Stores the new refresh token and the user's details as a sign-in does.
        /// </summary>
        public async Task<bool> RestoreSessionAsync()
        {
            if (!_cymeNiaSharedCredentialsStorage.TryGetApiRefreshToken(out var refreshToken))
            {
                return false;
            }

            var response = await _cymeNiaApiService.RefreshAccessTokenAsync(refreshToken);
            if (!response.IsSuccessful)
            {
                LoggerContext.Current.LogWarning("Failed to restore the user session.");
                return false;
            }

            _cymeNiaSharedCredentialsStorage.StoreApiRefreshToken(response.RefreshToken);
            if (_cymeNiaSharedCredentialsStorage.TryGetDeviceId(out var deviceId))
            {
                _cymeNiaApiService.SetDeviceId(deviceId);
            }

            _cymeNiaSharedCredentialsStorage.StoreUserInfo(_deviceUserInfoBuilder.BuildUserInfo(response.Claims));
            return true;
        }
    }
}
