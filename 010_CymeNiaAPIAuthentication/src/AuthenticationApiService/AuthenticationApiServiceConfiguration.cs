/*
 * Supplies the authentication settings by reading each value from the application's read-only
 * settings on every property access, so nothing is cached in this class.
 */
using System;
using CymeNia.Common.Annotations;

using CymeNia.API.Authentication.Interfaces;

namespace CymeNia.API.Authentication.AuthenticationApiService
{
    [UsedImplicitly]
    public class AuthenticationApiServiceConfiguration : IAuthenticationApiServiceConfiguration
    {
        public Uri AuthServiceUri => Properties.Settings.Default.AuthServiceUri;
        public string ClientId => Properties.Settings.Default.ClientId;
        public string ClientSecret => Properties.Settings.Default.ClientSecret;
        public string RequiredScope => Properties.Settings.Default.RequiredScope;
        public Uri SingleSignOnRedirectUri => Properties.Settings.Default.SingleSignOnRedirectUri;
    }
}
