/*
 * Declares one subscription key and one resource path per ApiResource member, which CausApiService
 * selects when building each request.
 */
namespace CymeNia.CAUS.ServiceProxies.Configuration
{
    public interface ICausApiServiceConfiguration
    {
        string ApplicationsSubscriptionKey { get; }

        string DevicesSubscriptionKey { get; }

        string ModulesSubscriptionKey { get; }

        string DevicesResourcePath { get; }

        string ApplicationsResourcePath { get; }

        string ModulesResourcePath { get; }
    }
}
