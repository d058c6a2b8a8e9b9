/*
 * Removes an outdated scanner driver; the bool tells the caller whether that step succeeded.
 */
using System.Threading.Tasks;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.AmbirIdCardScanner
{
    public interface IObsoleteAmbirDriverUninstaller
    {
        Task<bool> UninstallObsoleteAmbirDriverAsync();
    }
}
