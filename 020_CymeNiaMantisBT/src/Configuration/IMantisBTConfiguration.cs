/*
 * Supplies endpoint, project, category and token values used to file issues.
 */
using System;

namespace CymeNia.MantisBT.Configuration
{
  public interface IMantisBTConfiguration
  {
    Uri ApiServiceUri { get; }
    int ProjectId { get; }
    string AuthorizationToken { get; }
    int CategoryId { get; }
  }
}
