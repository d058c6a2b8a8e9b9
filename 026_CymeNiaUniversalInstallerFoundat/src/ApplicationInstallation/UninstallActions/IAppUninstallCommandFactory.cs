/*
 * Contract mapping a supported application to the custom action run around its uninstall.
 */
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.ApplicationInstallation.UninstallActions
{
    public interface IAppUninstallCommandFactory
    {
        ICustomAction Create(SupportedApplication application);
    }
}
