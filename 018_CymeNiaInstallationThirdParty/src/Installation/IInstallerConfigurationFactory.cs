/*
 * Supplies an installer's settings (InstallerConfig) and how its downloaded file is prepared and
 * cleaned up (IInstallerBehavior).
 */
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Installation.Installers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Installation
{
    public interface IInstallerConfigurationFactory
    {
        InstallerConfig GetInstallerConfig();

        IInstallerBehavior GetInstallerBehavior();
    }
}
