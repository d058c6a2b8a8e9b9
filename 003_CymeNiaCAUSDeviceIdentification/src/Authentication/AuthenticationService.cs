/*
 * Logs a user in through the API service and, on success, saves the refresh token and a UserInfo
 * built from the returned claims into shared credentials storage. The UserInfo property reads back
 * from that same storage on each access, so it is null whenever storage holds no user info.
 */
using System.Threading.Tasks;

using CymeNia.CAUS.DeviceIdentification.Interfaces;
using CymeNia.CAUS.ServiceProxies;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService;
using CymeNia.Common.Annotations;
using CymeNia.SharedCredentials;
using CymeNia.SharedCredentials.DeviceUserInfo;

namespace CymeNia.CAUS.DeviceIdentification.Authentication
{
    [UsedImplicitly]
    public class AuthenticationService : IAuthenticationService
    {
        private readonly ICymeNiaApiService _cymeNiaApiService;
        private readonly ICymeNiaSharedCredentialsStorage _cymeNiaSharedCredentialsStorage;
        private readonly IDeviceUserInfoBuilder _deviceUserInfoBuilder;

        public AuthenticationService(
            ICymeNiaApiService cymeNiaApiService,
            ICymeNiaSharedCredentialsStorage cymeNiaSharedCredentialsStorage,
            IDeviceUserInfoBuilder deviceUserInfoBuilder)
        {
            _cymeNiaApiService = cymeNiaApiService;
            _cymeNiaSharedCredentialsStorage = cymeNiaSharedCredentialsStorage;
            _deviceUserInfoBuilder = deviceUserInfoBuilder;
        }

        public UserInfo UserInfo => _cymeNiaSharedCredentialsStorage.TryGetUserInfo(out UserInfo userInfo) ? userInfo : null;

        public async Task<AuthResult> AuthenticateAsync(string username, string password)
        {
            AuthenticationResponse response = await _cymeNiaApiService.AuthenticateAsync(username, password);

            // A failed response maps to NetworkError only when the response flags a network
            // problem; any other failure becomes UnknownError, and nothing is stored.
            if (!response.IsSuccessful)
            {
                return response.IsNetworkError ? AuthResult.NetworkError : AuthResult.UnknownError;
            }

            _cymeNiaSharedCredentialsStorage.StoreApiRefreshToken(response.RefreshToken);

            // The device id is stored by DeviceRegistrationService; if the device has been
            // registered, the API service is given that id, and an unregistered device skips this
            // step.
            if (_cymeNiaSharedCredentialsStorage.TryGetDeviceId(out string deviceId))
            {
                _cymeNiaApiService.SetDeviceId(deviceId);
            }

            // BuildUserInfo throws if a required claim is missing or repeated, and by then the
            // refresh token has already been stored.
            var userInfo = _deviceUserInfoBuilder.BuildUserInfo(response.Claims);
            _cymeNiaSharedCredentialsStorage.StoreUserInfo(userInfo);

            return AuthResult.Successful;
        }
    }
}
