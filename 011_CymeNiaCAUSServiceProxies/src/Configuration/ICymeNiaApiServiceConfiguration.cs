/*
 * Supplies API and auth endpoints, client credentials, and separate subscription keys for
 * applications and devices calls.
 */
using System;

namespace CymeNia.CAUS.ServiceProxies.Configuration
{
  public interface ICymeNiaApiServiceConfiguration
  {
    Uri ApiServiceUri { get; }
    Uri AuthServiceUri { get; }
    string ClientId { get; }
    string ClientSecret { get; }
    string ApplicationsSubscriptionKey { get; }
    string DevicesSubscriptionKey { get; }
  }

}
