/*
 * Contract for classifying sign-on URIs and building the authorization URI that starts the flow.
 */
using System;

namespace CymeNia.SingleSignOn.Interfaces
{
  public interface ISingleSignOnUriManager
  {
    bool CheckIfLoginUri(Uri uri);
    bool CheckIfRedirectUri(Uri uri);
    Uri CreateAuthorizationUri(string externalProviderName = null);
  }
}
