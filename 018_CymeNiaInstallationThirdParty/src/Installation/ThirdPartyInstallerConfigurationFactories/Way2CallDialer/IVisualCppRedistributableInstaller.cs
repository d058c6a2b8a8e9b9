/*
 * Installs the Visual C++ runtime, given both architecture URLs, and reports success as a bool.
 */
using System.Threading.Tasks;

namespace CymeNia.Installation.ThirdParty.Installation.ThirdPartyInstallerConfigurationFactories.Way2CallDialer
{
    public interface IVisualCppRedistributableInstaller
    {
        Task<bool> InstallVisualCppRedistributableAsync(string visualCppRedistributableX86Url,
            string visualCppRedistributableX64Url);
    }
}
