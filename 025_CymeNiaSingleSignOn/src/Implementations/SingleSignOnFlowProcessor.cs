/*
 * Watches the URIs visited during a sign-on flow and turns them into outcome events, asking the
 * URI manager how to classify each one. A login-page URI, or a redirect URI whose query holds no
 * code, raises FlowCanceled. A redirect URI that carries a code raises FlowCompleted with that
 * code. The method returns true only for these flow URIs and false for any other URI.
 */
using System;
using System.Text.RegularExpressions;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.SingleSignOn.Interfaces;

namespace CymeNia.SingleSignOn.Implementations
{
  [UsedImplicitly]
  public class SingleSignOnFlowProcessor : ISingleSignOnFlowProcessor
  {
    private readonly ISingleSignOnUriManager _singleSignOnUriManager;

    public event EventHandler<SingleSignOnFlowFinishedEventArgs> FlowCompleted;
    public event EventHandler FlowCanceled;

    public SingleSignOnFlowProcessor(ISingleSignOnUriManager singleSignOnUriManager)
    {
      _singleSignOnUriManager = singleSignOnUriManager;
    }

    public bool HandleNavigating(Uri uri)
    {
      if (_singleSignOnUriManager.CheckIfLoginUri(uri))
      {
        FlowCanceled.RaiseEvent(this);
        return true;
      }

      if (!_singleSignOnUriManager.CheckIfRedirectUri(uri))
      {
        return false;
      }

      // Only the query string is searched, so "?code=abc&state=x" yields "abc".
      if (TryExtractAuthorizationCodeFrom(uri.Query, out string authorizationCode))
      {
        FlowCompleted.RaiseEvent(this, new SingleSignOnFlowFinishedEventArgs(authorizationCode));
      }
      else
      {
        FlowCanceled.RaiseEvent(this);
      }

      return true;
    }

    private static readonly Regex AuthorizationCodeRegex = new Regex("code=([^&]+)");

    private static bool TryExtractAuthorizationCodeFrom(string source, out string authorizationCode)
    {
      authorizationCode = string.Empty;
      if (string.IsNullOrEmpty(source))
      {
        return false;
      }

      Match match = AuthorizationCodeRegex.Match(source);
      // When nothing matches, the group value is empty, so false is returned.
      authorizationCode = match.Groups[1].Value;
      return !string.IsNullOrEmpty(authorizationCode);
    }
  }
}
