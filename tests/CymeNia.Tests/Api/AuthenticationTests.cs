using System;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.API.Authentication.AuthenticationApiService;
using CymeNia.API.Authentication.UserSession;
using CymeNia.Common.Serializers;
using Xunit;

namespace CymeNia.Tests.Api
{
    public class AuthenticationTests
    {
        private static AuthenticationApiService CreateService()
        {
            // The default configuration reads the settings written by ApiServer.Start, so a
            // service created after Start talks to that server.
            return new AuthenticationApiService(new AuthenticationApiServiceConfiguration(), new NewtonsoftJsonSerializer());
        }

        [Fact]
        public async Task SignInWithPasswordGivesTokensAndTheUsersClaims()
        {
            using (var server = ApiServer.Start())
            {
                var response = await CreateService().AuthenticateWithUsernameAndPasswordAsync(ApiServer.Username, ApiServer.Password);

                Assert.True(response.IsSuccessful);
                Assert.NotEmpty(response.AccessToken);
                Assert.NotEmpty(response.RefreshToken);
                // A one-hour lifetime is what the session test relies on when it expects no second
                // refresh.
                Assert.Equal(TimeSpan.FromHours(1), response.AccessTokenLifetime);
                // The password grant has no id_token: the claims come from connect/userinfo.
                var claims = response.Claims.ToDictionary(claim => claim.Type, claim => claim.Value);
                Assert.Equal("42", claims["sub"]);
                Assert.Equal(ApiServer.Username, claims["preferred_username"]);
                Assert.Equal("Tenant", claims["user_type_name"]);
                Assert.Equal("Harbour View", claims["property_name"]);
                Assert.Single(server.ReceivedOn("/connect/userinfo"));
                // The scope comes from the RequiredScope setting and is form-encoded, so its space
                // is sent as '+'.
                Assert.Contains("scope=api_identity+offline_access", server.ReceivedOn("/connect/token").Single().BodyText);
            }
        }

        [Fact]
        public async Task WrongPasswordIsToldApartFromNetworkError()
        {
            var server = ApiServer.Start();
            var wrongPassword = await CreateService().AuthenticateWithUsernameAndPasswordAsync(ApiServer.Username, "guess");
            // The second call uses the same settings against a closed port. That makes it a
            // network error rather than a refused password.
            server.Dispose();
            var networkError = await CreateService().AuthenticateWithUsernameAndPasswordAsync(ApiServer.Username, ApiServer.Password);

            Assert.False(wrongPassword.IsSuccessful);
            Assert.True(wrongPassword.IsInvalidCredentialsError);
            Assert.False(wrongPassword.IsNetworkError);
            Assert.False(networkError.IsSuccessful);
            Assert.True(networkError.IsNetworkError);
            Assert.False(networkError.IsInvalidCredentialsError);
        }

        [Fact]
        public async Task SessionRefreshesTheAccessTokenOnlyWhenExpired()
        {
            using (var server = ApiServer.Start())
            {
                var service = CreateService();
                var signIn = await service.AuthenticateWithUsernameAndPasswordAsync(ApiServer.Username, ApiServer.Password);
                // Both the sign-in and the session use this same service, so the session's refresh
                // goes to the same server.
                var session = new ApiSessionService(service);
                string newRefreshToken = null;
                session.AccessTokenRefreshed += (sender, e) => newRefreshToken = e.NewRefreshToken;
                session.SessionExpired += (sender, e) => Assert.Fail("The session must not expire.");
                // The session is given only a refresh token and no access token. The first
                // GetUserCredentialsAsync must refresh, which makes two token requests in all:
                // sign-in plus one refresh.
                session.SetCredentials(signIn.RefreshToken);

                var refreshed = await session.GetUserCredentialsAsync();
                var again = await session.GetUserCredentialsAsync();

                Assert.True(refreshed.IsSuccessful);
                Assert.NotEmpty(refreshed.AccessToken);
                Assert.NotEqual(signIn.AccessToken, refreshed.AccessToken);
                Assert.NotNull(newRefreshToken);
                // The server hands out a new refresh token with each refresh, and the session
                // passes it on through AccessTokenRefreshed.
                Assert.NotEqual(signIn.RefreshToken, newRefreshToken);
                // The refreshed token lives an hour, so the second call asks the server nothing.
                Assert.Equal(refreshed.AccessToken, again.AccessToken);
                Assert.Equal(2, server.ReceivedOn("/connect/token").Count);
            }
        }

        [Fact]
        public async Task RefusedRefreshExpiresTheSessionAndANetworkErrorKeepsIt()
        {
            using (ApiServer.Start())
            {
                var service = CreateService();
                var signIn = await service.AuthenticateWithUsernameAndPasswordAsync(ApiServer.Username, ApiServer.Password);
                // A refresh token is good for one use.
                Assert.True((await service.RefreshAccessTokenAsync(signIn.RefreshToken)).IsSuccessful);
                var session = new ApiSessionService(service);
                var expired = 0;
                session.SessionExpired += (sender, e) => expired++;
                // A zero lifetime makes the access token count as expired at once, so the next
                // call must refresh. That refresh uses the token consumed on the line above.
                session.SetCredentials(signIn.AccessToken, signIn.RefreshToken, TimeSpan.Zero);

                var credentials = await session.GetUserCredentialsAsync();

                Assert.False(credentials.IsSuccessful);
                // On failure the access token is empty, not null.
                Assert.Empty(credentials.AccessToken);
                // One refused refresh raises SessionExpired exactly once.
                Assert.Equal(1, expired);
            }

            // The server is gone: the refresh fails with a network error, which is no reason to
            // end the session.
            var unreachable = new ApiSessionService(CreateService());
            unreachable.SessionExpired += (sender, e) => Assert.Fail("The session must not expire.");
            // The server was disposed at the end of the using block, so this refresh cannot reach
            // it.
            unreachable.SetCredentials("access", "refresh", TimeSpan.Zero);

            // A network error gives status NetworkError and leaves the session in place, as the
            // handler above shows.
            Assert.Equal(GetUserCredentialsStatus.NetworkError, (await unreachable.GetUserCredentialsAsync()).Status);
        }
    }
}
