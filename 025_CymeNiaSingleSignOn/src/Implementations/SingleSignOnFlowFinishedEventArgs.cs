using System;

namespace CymeNia.SingleSignOn.Implementations
{
  /// <summary>
  /// Provides data for the SingleSignOnFlowProcessor.FlowCompleted
  /// event.
  /// </summary>
  public class SingleSignOnFlowFinishedEventArgs : EventArgs
  {
    /// <summary>
    /// Gets an Authorization Code which can be used to issue an OAuth 
    /// token from the OAuth token endpoint.
    /// </summary>
    public string AuthorizationCode { get; }

    /// <summary>
    /// Initializes a new instance of the 
    /// SingleSignOnFlowFinishedEventArgs class.
    /// </summary>
    /// <param name="authorizationCode">The Authorization Code value.</param>
    public SingleSignOnFlowFinishedEventArgs(string authorizationCode)
    {
      // Only set when a non-empty code was extracted from the redirect query.
      AuthorizationCode = authorizationCode;
    }
  }
}
