/*
 * Recognises the login and redirect URIs of a sign-on flow and builds the authorization URI that
 * starts it, using values from the auth service configuration. With no provider name, the built
 * URI points at the /External path and carries a returnUrl holding the encoded path and query of a
 * connect/authorize callback URI. With a provider name, that callback URI is returned directly,
 * with an acr_values entry naming the provider. Both URIs take their scheme, host and port from
 * AuthServiceUri. The URI checks compare only absolute paths, so hosts and query strings play no
 * part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CymeNia.API.Authentication.Interfaces;
using CymeNia.Common.Annotations;
using CymeNia.SingleSignOn.Interfaces;

namespace CymeNia.SingleSignOn.Implementations
{
  [UsedImplicitly]
  public class SingleSignOnUriManager : ISingleSignOnUriManager
  {
    private const string AccountLoginUriPath = "/Account/Login";
    private const string SignInViaExternalProviderUriPath = "/External";
    private const string ConnectAuthorizeUriPath = "/connect/authorize/callback";
    private const string ClientIdQueryParameterName = "client_id";
    private const string ResponseTypeQueryParameterName = "response_type";
    private const string ResponseTypeQueryParameterValue = "code";
    private const string ScopeQueryParameterName = "scope";
    private const string RedirectUriQueryParameterName = "redirect_uri";
    private const string AcrValuesQueryParameterName = "acr_values";
    private const string AcrValuesQueryParameterValuePrefix = "idp:";
    private const string QueryParameterAndValueDelimiter = "=";
    private const string QueryParametersDelimiter = "&";
    private const string ReturnUrlQueryParameterPattern = "returnUrl={0}";

    private readonly IAuthenticationApiServiceConfiguration _authenticationConfiguration;

    public SingleSignOnUriManager(IAuthenticationApiServiceConfiguration authenticationConfiguration)
    {
      _authenticationConfiguration = authenticationConfiguration;
    }

    public bool CheckIfLoginUri(Uri uri)
    {
      // A URI counts as the login page only when its path and query contain no "acr_values" text,
      // so a login page reached for an external provider is not treated as one.
      return !uri.PathAndQuery.Contains(AcrValuesQueryParameterName)
             && CheckUriPathEquality(uri, AccountLoginUriPath);
    }

    public bool CheckIfRedirectUri(Uri uri)
    {
      return CheckUriEquality(uri, _authenticationConfiguration.SingleSignOnRedirectUri);
    }

    public Uri CreateAuthorizationUri(string externalProviderName = null)
    {
      return !string.IsNullOrEmpty(externalProviderName)
               ? CreateAuthorizationUriForExternalProvider(externalProviderName)
               : CreateMainAuthorizationUri();
    }

    private Uri CreateMainAuthorizationUri()
    {
      string returnUrl = CreateReturnUrl();
      string query = string.Format(ReturnUrlQueryParameterPattern, returnUrl);

      var uriBuilder = new UriBuilder(_authenticationConfiguration.AuthServiceUri)
      {
        Path = SignInViaExternalProviderUriPath,
        Query = query
      };

      return uriBuilder.Uri;
    }

    private Uri CreateAuthorizationUriForExternalProvider(string externalProviderName)
    {
      return CreateConnectAuthorizeUri(externalProviderName);
    }

    private string CreateReturnUrl()
    {
      Uri connectAuthorizeUri = CreateConnectAuthorizeUri();
      // The callback path and query is encoded as a whole, so its own '&' and '=' become %26 and
      // %3D, and the callback stays one single returnUrl value.
      string escapedUri = WebUtility.UrlEncode(connectAuthorizeUri.PathAndQuery);
      return escapedUri;
    }

    private Uri CreateConnectAuthorizeUri(string externalProviderName = null)
    {
      string query = CreateConnectAuthorizeUriQuery(externalProviderName);

      var uriBuilder = new UriBuilder(_authenticationConfiguration.AuthServiceUri)
      {
        Path = ConnectAuthorizeUriPath,
        Query = query
      };

      return uriBuilder.Uri;
    }

    private string CreateConnectAuthorizeUriQuery(string externalProviderName = null)
    {
      var query = new Dictionary<string, string>
      {
        { ClientIdQueryParameterName, _authenticationConfiguration.ClientId },
        { ResponseTypeQueryParameterName, ResponseTypeQueryParameterValue },
        { ScopeQueryParameterName, _authenticationConfiguration.RequiredScope },
        { RedirectUriQueryParameterName, WebUtility.UrlEncode(_authenticationConfiguration.SingleSignOnRedirectUri.ToString()) }
      };

      if (!string.IsNullOrEmpty(externalProviderName))
      {
        // The provider is sent as acr_values=idp:<name>, so "Google" gives idp:Google.
        query.Add(AcrValuesQueryParameterName, AcrValuesQueryParameterValuePrefix + externalProviderName);
      }

      // Each pair becomes key=value and the pairs are joined with '&'. Only redirect_uri is
      // URL-encoded; the other values go in exactly as configured.
      return query.Select(kvp => string.Join(QueryParameterAndValueDelimiter, kvp.Key, kvp.Value))
                  .Aggregate((p, n) => string.Join(QueryParametersDelimiter, p, n));
    }

    private static bool CheckUriEquality(Uri first, Uri second)
    {
      // Only the second URI's absolute path is used; its scheme, host and query are not compared.
      return CheckUriPathEquality(first, second.AbsolutePath);
    }
    
    private static bool CheckUriPathEquality(Uri uri, string path)
    {
      return uri.AbsolutePath == path;
    }
  }
}
