/*
 * Selects which configured path and subscription key a CausApiService request uses.
 */
namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService
{
    public enum ApiResource
    {
        Devices,

        Applications,

        Modules
    }
}
