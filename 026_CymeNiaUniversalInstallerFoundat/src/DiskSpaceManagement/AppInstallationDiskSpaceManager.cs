/*
 * Checks whether the drive holding the system directory has less free space than a configured
 * limit, for a single application, for drivers, or as a general low-space warning. Each public
 * method picks a limit and passes it, with the system directory path, to the disk space manager.
 * It then copies the limit, the below-limit flag and the drive name into a result object. Nothing
 * is stored between calls, and every value is read from the injected configuration and environment
 * service when the method runs.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.Common.DiskSpaceManagement;
using CymeNia.Common.SystemUtilities;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.DiskSpaceManagement
{
    [UsedImplicitly]
    public class AppInstallationDiskSpaceManager : IAppInstallationDiskSpaceManager
    {
        private readonly IDiskSpaceManager _diskSpaceManager;
        private readonly IEnvironmentInfoService _environmentInfoService;
        private readonly IUniversalInstallerFoundationConfiguration _foundationConfiguration;

        public AppInstallationDiskSpaceManager(IDiskSpaceManager diskSpaceManager,
                                               IEnvironmentInfoService environmentInfoService,
                                               IUniversalInstallerFoundationConfiguration foundationConfiguration)
        {
            _diskSpaceManager = diskSpaceManager;
            _environmentInfoService = environmentInfoService;
            _foundationConfiguration = foundationConfiguration;
        }

        /// <summary>
        /// The per-application limit is read first, so an unknown application throws before any
        /// disk query is made.
        /// </summary>
        public AppInstallationAvailableFreeSpaceCheckResult CheckIfNotEnoughFreeSpaceOnSystemDriveToInstallApp(
            SupportedApplication supportedApplication)
        {
            long applicationAvailableFreeSpaceLimit = GetApplicationAvailableFreeSpaceLimit(supportedApplication);
            var availableFreeSpaceCheckResult = CheckIfFreeSpaceOnSystemDriveIsBelowLimit(applicationAvailableFreeSpaceLimit);

            // RequiredFreeSpace echoes the limit that was tested, not the space actually free,
            // while the flag and the drive name come straight from the disk check.
            return new AppInstallationAvailableFreeSpaceCheckResult(applicationAvailableFreeSpaceLimit,
                                                                    availableFreeSpaceCheckResult.IsFreeSpaceOnDriveBelowLimit,
                                                                    availableFreeSpaceCheckResult.DriveName);
        }

        public AppInstallationAvailableFreeSpaceCheckResult CheckIfNotEnoughFreeSpaceOnSystemDriveToInstallDrivers()
        {
            // Drivers use their own configured limit, separate from any application limit.
            AvailableFreeSpaceCheckResult availableFreeSpaceCheckResult =
                CheckIfFreeSpaceOnSystemDriveIsBelowLimit(_foundationConfiguration.DriversAvailableFreeSpaceLimitBytes);

            return new AppInstallationAvailableFreeSpaceCheckResult(_foundationConfiguration.DriversAvailableFreeSpaceLimitBytes,
                                                                    availableFreeSpaceCheckResult.IsFreeSpaceOnDriveBelowLimit,
                                                                    availableFreeSpaceCheckResult.DriveName);
        }

        public AppInstallationAvailableFreeSpaceCheckResult CheckIfNotEnoughFreeSpaceOnSystemDriveToInstallAnyApp()
        {
            // This uses the warning threshold rather than an install requirement, which gives a
            // check that is not tied to a specific application.
            AvailableFreeSpaceCheckResult availableFreeSpaceCheckResult =
                CheckIfFreeSpaceOnSystemDriveIsBelowLimit(_foundationConfiguration.WarningLowDiskSpaceLimitBytes);

            return new AppInstallationAvailableFreeSpaceCheckResult(_foundationConfiguration.WarningLowDiskSpaceLimitBytes,
                                                                    availableFreeSpaceCheckResult.IsFreeSpaceOnDriveBelowLimit,
                                                                    availableFreeSpaceCheckResult.DriveName);
        }

        /// <summary>
        /// Every check measures the drive of the system directory, and no other path is examined
        /// here.
        /// </summary>
        private AvailableFreeSpaceCheckResult CheckIfFreeSpaceOnSystemDriveIsBelowLimit(long availableFreeSpaceLimitBytes)
        {
            // The limit is passed on unchanged, and comparing it against free space is left to the
            // disk space manager.
            return _diskSpaceManager.CheckIfFreeSpaceOnDriveIsBelowLimit(_environmentInfoService.SystemDirectory,
                                                                         availableFreeSpaceLimitBytes);
        }

        /// <summary>
        /// Each of the four supported applications maps to its own configured limit. Any other
        /// value throws ArgumentOutOfRangeException, so a new application needs a case here.
        /// </summary>
        private long GetApplicationAvailableFreeSpaceLimit(SupportedApplication applicationType)
        {
            switch (applicationType)
            {
                case SupportedApplication.ConciergeLink:
                    return _foundationConfiguration.ConciergeLinkAvailableFreeSpaceLimitBytes;

                case SupportedApplication.Connector:
                    return _foundationConfiguration.ConnectorAvailableFreeSpaceLimitBytes;

                case SupportedApplication.TimeTracker:
                    return _foundationConfiguration.TimeTrackerAvailableFreeSpaceLimitBytes;

                case SupportedApplication.KeyLink:
                    return _foundationConfiguration.KeyLinkAvailableFreeSpaceLimitBytes;

                default:
                    throw new ArgumentOutOfRangeException(nameof(applicationType));
            }
        }
    }
}
