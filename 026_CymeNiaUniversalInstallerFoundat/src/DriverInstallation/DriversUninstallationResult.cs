/*
 * Outcome of a drivers uninstallation. Every requested driver is attempted and ends up in exactly
 * one of the two lists.
 */
using System.Collections.Generic;
using CymeNia.Installation.ThirdParty;

namespace CymeNia.UniversalInstaller.Foundation.DriverInstallation
{
    public sealed class DriversUninstallationResult
    {
        public IReadOnlyCollection<ThirdParties> UninstalledDrivers { get; }
        public IReadOnlyCollection<ThirdParties> FailedToUninstallDrivers { get; }

        public DriversUninstallationResult(IReadOnlyCollection<ThirdParties> uninstalledDrivers, IReadOnlyCollection<ThirdParties> failedToUninstallDrivers)
        {
            UninstalledDrivers = uninstalledDrivers;
            FailedToUninstallDrivers = failedToUninstallDrivers;
        }
    }
}
