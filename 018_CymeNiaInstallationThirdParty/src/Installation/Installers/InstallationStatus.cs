/*
 * Final outcome of a download-and-install attempt, with a distinct value for a missing connection.
 */
namespace CymeNia.Installation.ThirdParty.Installation.Installers
{
    public enum InstallationStatus
    {
        Succeeded,
        NoInternetConnection,
        Failed
    }
}
