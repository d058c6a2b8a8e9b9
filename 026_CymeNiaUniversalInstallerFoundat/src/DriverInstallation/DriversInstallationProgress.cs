/*
 * An immutable progress report that DriverInstallationService builds for every report the
 * third-party service makes while it installs one driver. The two lists are copies taken at that
 * moment, so they leave out the current driver and do not change afterwards.
 */
using System.Collections.Generic;
using CymeNia.Installation.ThirdParty;
using CymeNia.Installation.ThirdParty.Installation;

namespace CymeNia.UniversalInstaller.Foundation.DriverInstallation
{
    /// <summary>
    /// Snapshot of a drivers installation: finished and failed drivers plus the driver in progress
    /// and its own progress.
    /// </summary>
    public sealed class DriversInstallationProgress
    {
        /// <summary>
        /// Drivers that finished successfully before the current one, in the order they were
        /// processed.
        /// </summary>
        public IReadOnlyCollection<ThirdParties> InstalledDrivers { get; }
        public IReadOnlyCollection<ThirdParties> FailedToInstallDrivers { get; }
        public ThirdParties CurrentlyInstallingDriver { get; }
        /// <summary>
        /// Progress of CurrentlyInstallingDriver alone, not of the whole batch.
        /// </summary>
        public InstallationProgress CurrentlyInstallationDriverProgress { get; }

        public DriversInstallationProgress(IReadOnlyCollection<ThirdParties> installedDrivers,
                                           IReadOnlyCollection<ThirdParties> failedToInstallDrivers,
                                           ThirdParties currentlyInstallingDriver,
                                           InstallationProgress currentlyInstallationDriverProgress)
        {
            InstalledDrivers = installedDrivers;
            FailedToInstallDrivers = failedToInstallDrivers;
            CurrentlyInstallingDriver = currentlyInstallingDriver;
            CurrentlyInstallationDriverProgress = currentlyInstallationDriverProgress;
        }
    }
}
