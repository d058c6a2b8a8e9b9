/*
 * Supplies an uninstaller's settings and the behavior that runs the uninstall and lists the
 * accepted exit codes.
 */
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers.Behaviors;

namespace CymeNia.Installation.ThirdParty.Uninstallation
{
    public interface IUninstallerConfigurationFactory
    {
        UninstallerConfig GetUninstallerConfig();

        IUninstallerBehavior GetUninstallerBehavior();
    }
}
