/*
 * Settings the authentication client needs: the server address, the client credentials, the
 * space-separated required scopes and the single sign-on redirect address.
 */
using System;

namespace CymeNia.API.Authentication.Interfaces
{
    public interface IAuthenticationApiServiceConfiguration
    {
        Uri AuthServiceUri { get; }
        string ClientId { get; }
        string ClientSecret { get; }
        string RequiredScope { get; }
        Uri SingleSignOnRedirectUri { get; }
    }
}
