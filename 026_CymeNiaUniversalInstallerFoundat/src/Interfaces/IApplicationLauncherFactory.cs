/*
 * Creates the launcher for a given SupportedApplication value.
 */
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IApplicationLauncherFactory
    {
        IApplicationLauncher Create(SupportedApplication supportedApplication);
    }
}
