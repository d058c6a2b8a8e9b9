/*
 * Installs .NET Framework 3.5 from a URL, reporting success as a bool.
 */
using System.Threading.Tasks;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.DymoLabelPrinter
{
    public interface INetFramework35Installer
    {
        Task<bool> InstallNetFramework35Async(string installerUrl);
    }
}
