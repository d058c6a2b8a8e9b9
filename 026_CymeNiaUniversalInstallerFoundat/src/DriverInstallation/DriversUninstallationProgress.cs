/*
 * An immutable progress report built for every report made while one driver is being removed. Both
 * lists are copies taken at that moment, so they exclude the current driver and stay fixed even as
 * the batch continues.
 */
using System.Collections.Generic;
using CymeNia.Installation.ThirdParty;
using CymeNia.Installation.ThirdParty.Uninstallation;

namespace CymeNia.UniversalInstaller.Foundation.DriverInstallation
{
    /// <summary>
    /// Snapshot of a drivers uninstallation: finished and failed drivers plus the driver in
    /// progress and its own progress.
    /// </summary>
    public sealed class DriversUninstallationProgress
    {
        /// <summary>
        /// Drivers already removed before the current one, in the order they were processed.
        /// </summary>
        public IReadOnlyCollection<ThirdParties> UninstalledDrivers { get; }
        public IReadOnlyCollection<ThirdParties> FailedToUninstallDrivers { get; }
        public ThirdParties CurrentlyUninstallingDriver { get; }
        /// <summary>
        /// Progress of CurrentlyUninstallingDriver alone, not of the whole batch.
        /// </summary>
        public UninstallationProgress CurrentlyUninstallationDriverProgress { get; }

        public DriversUninstallationProgress(IReadOnlyCollection<ThirdParties> uninstalledDrivers,
                                             IReadOnlyCollection<ThirdParties> failedToUninstallDrivers,
                                             ThirdParties currentlyUninstallingDriver,
                                             UninstallationProgress currentlyUninstallationDriverProgress)
        {
            UninstalledDrivers = uninstalledDrivers;
            FailedToUninstallDrivers = failedToUninstallDrivers;
            CurrentlyUninstallingDriver = currentlyUninstallingDriver;
            CurrentlyUninstallationDriverProgress = currentlyUninstallationDriverProgress;
        }
    }
}
