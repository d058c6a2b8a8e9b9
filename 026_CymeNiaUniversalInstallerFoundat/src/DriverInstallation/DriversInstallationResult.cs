/*
 * Outcome of a drivers installation. Each requested driver ends up in exactly one of the two
 * lists; when the free-space check fails, all of them are in the failed list.
 */
using System.Collections.Generic;
using CymeNia.Installation.ThirdParty;

namespace CymeNia.UniversalInstaller.Foundation.DriverInstallation
{
    public sealed class DriversInstallationResult
    {
        public IReadOnlyCollection<ThirdParties> InstalledDrivers { get; }
        public IReadOnlyCollection<ThirdParties> FailedToInstallDrivers { get; }

        public DriversInstallationResult(IReadOnlyCollection<ThirdParties> installedDrivers, IReadOnlyCollection<ThirdParties> failedToInstallDrivers)
        {
            InstalledDrivers = installedDrivers;
            FailedToInstallDrivers = failedToInstallDrivers;
        }
    }
}
