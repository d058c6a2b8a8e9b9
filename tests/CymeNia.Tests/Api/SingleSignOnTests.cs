/*
 * These tests check the sign-in URIs built by SingleSignOnUriManager and the way
 * SingleSignOnFlowProcessor reacts to each address a browser would visit. Navigate follows
 * redirects by hand and offers each address to HandleNavigating before requesting it. A completed
 * flow raises FlowCompleted with an authorization code, which AuthenticationApiService then
 * exchanges for tokens. The login page of the main flow and a callback without a code raise
 * FlowCanceled. The login page of an external provider raises neither.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CymeNia.API.Authentication.AuthenticationApiService;
using CymeNia.Common.Serializers;
using CymeNia.SingleSignOn.Implementations;
using ServerStandIn;
using Xunit;

namespace CymeNia.Tests.Api
{
    public class SingleSignOnTests
    {
        /// <summary>
        /// Follows the redirects a browser would, showing each address to the flow processor first as
        /// the browser's Navigating event does; gives the last address.
        /// </summary>
        private static Uri Navigate(SingleSignOnFlowProcessor processor, Uri uri)
        {
            // The walk stops when the processor claims the address. It also stops when the
            // response has no Location, meaning a page the browser would show, or when the request
            // fails.
            while (!processor.HandleNavigating(uri))
            {
                var request = (HttpWebRequest)WebRequest.Create(uri);
                // Redirects are not followed automatically, so the processor sees every hop, as it
                // would through the browser's event.
                request.AllowAutoRedirect = false;
                string location;
                try
                {
                    using (var response = request.GetResponse())
                    {
                        location = response.Headers["Location"];
                    }
                }
                catch (WebException)
                {
                    return uri;
                }

                if (location == null)
                {
                    return uri;
                }

                // A relative Location is resolved against the current address.
                uri = new Uri(uri, location);
            }

            return uri;
        }

        [Fact]
        public void AuthorizationUriStartsAtTheSignInServer()
        {
            using (var server = ApiServer.Start())
            {
                var manager = new SingleSignOnUriManager(new AuthenticationApiServiceConfiguration());

                var main = manager.CreateAuthorizationUri();
                var external = manager.CreateAuthorizationUri("Contoso");

                // The redirect address is URL-encoded inside the authorize path. For the main URI,
                // that whole path is encoded again as returnUrl to /External. The external URI
                // instead goes straight to the authorize path with acr_values naming the provider.
                var redirect = WebUtility.UrlEncode(new Uri(server.BaseUri, "signin-callback").ToString());
                var authorize = "/connect/authorize/callback?client_id=universal-installer&response_type=code"
                                + "&scope=api_identity%20offline_access&redirect_uri=" + redirect;
                Assert.Equal(new Uri(server.BaseUri, "/External?returnUrl=" + WebUtility.UrlEncode(authorize)), main);
                Assert.Equal(new Uri(server.BaseUri, authorize + "&acr_values=idp:Contoso"), external);
            }
        }

        [Fact]
        public async Task FlowCompletesWithACodeThatSignsIn()
        {
            using (var server = ApiServer.Start())
            {
                var configuration = new AuthenticationApiServiceConfiguration();
                var manager = new SingleSignOnUriManager(configuration);
                var processor = new SingleSignOnFlowProcessor(manager);
                string code = null;
                processor.FlowCompleted += (sender, e) => code = e.AuthorizationCode;
                processor.FlowCanceled += (sender, e) => Assert.Fail("The flow must not be canceled.");

                // Not signed in at the provider yet: the login page of the external step, which
                // the flow lets the browser show.
                var loginPage = Navigate(processor, manager.CreateAuthorizationUri("Contoso"));
                Assert.Equal("/Account/Login", loginPage.AbsolutePath);
                Assert.Null(code);

                ApiServer.WriteData(server, "signin/providers/Contoso.json", @"{""username"": ""anna""}");
                var end = Navigate(processor, manager.CreateAuthorizationUri("Contoso"));
                // code was set by FlowCompleted during the walk above. It stays null if the flow
                // did not complete.
                var response = await new AuthenticationApiService(configuration, new NewtonsoftJsonSerializer())
                    .AuthenticateWithAuthorizationCodeAsync(code);

                Assert.Equal("/signin-callback", end.AbsolutePath);
                Assert.True(response.IsSuccessful);
                Assert.Contains(response.Claims, claim => claim.Type == "sub" && claim.Value == "42");
                // The claims came with the id_token.
                Assert.Empty(server.ReceivedOn("/connect/userinfo"));
            }
        }

        [Fact]
        public void FlowIsCanceledOnTheLoginPageOrARedirectWithoutCode()
        {
            using (var server = ApiServer.Start())
            {
                var manager = new SingleSignOnUriManager(new AuthenticationApiServiceConfiguration());
                var processor = new SingleSignOnFlowProcessor(manager);
                var canceled = 0;
                processor.FlowCanceled += (sender, e) => canceled++;
                processor.FlowCompleted += (sender, e) => Assert.Fail("The flow must not complete.");

                // Without a provider, the walk ends at the login page, which cancels the flow. The
                // callback with an error and no code cancels it a second time, so the count is 2.
                var end = Navigate(processor, manager.CreateAuthorizationUri());
                Navigate(processor, new Uri(server.BaseUri, "signin-callback?error=access_denied"));

                Assert.Equal("/Account/Login", end.AbsolutePath);
                Assert.Equal(2, canceled);
            }
        }
    }
}
