/*
 * Reads the endpoint and project from application settings, while the token and category come from
 * constants fixed in this class.
 */
using System;
using CymeNia.MantisBT.Properties;

namespace CymeNia.MantisBT.Configuration
{
  public class MantisBTConfiguration : IMantisBTConfiguration
  {
    private const string MantisAuthorizationToken = "YOUR_API_TOKEN";
    private const int MantisCategoryId = 5;

    /// <summary>
    /// Builds a new Uri on every read, so a malformed setting throws here.
    /// </summary>
    public Uri ApiServiceUri => new Uri(Settings.Default.ApiServiceUrl);
    public int ProjectId => Settings.Default.ProjectId;
    public string AuthorizationToken => MantisAuthorizationToken;
    public int CategoryId => MantisCategoryId;
  }
}
