using CymeNia.UniversalInstaller.Foundation.DiskSpaceManagement;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    /// <summary>
    /// Checks the free space of the system drive against the configured limits.
    /// </summary>
    public interface IAppInstallationDiskSpaceManager
    {
        AppInstallationAvailableFreeSpaceCheckResult CheckIfNotEnoughFreeSpaceOnSystemDriveToInstallApp(SupportedApplication supportedApplication);

        AppInstallationAvailableFreeSpaceCheckResult CheckIfNotEnoughFreeSpaceOnSystemDriveToInstallDrivers();

        AppInstallationAvailableFreeSpaceCheckResult CheckIfNotEnoughFreeSpaceOnSystemDriveToInstallAnyApp();
    }
}
