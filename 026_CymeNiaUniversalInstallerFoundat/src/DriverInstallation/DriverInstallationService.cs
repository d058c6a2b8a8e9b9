/*
 * Runs a caller-chosen set of drivers through the third-party installation service and sorts each
 * one into a succeeded or a failed list. Progress for the current driver is wrapped, together with
 * copies of both lists and that driver, before it reaches the caller's progress. After each
 * driver, the caller's callback is awaited with that driver's outcome before the next driver
 * starts. Installation checks free space once beforehand; removal has no such check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;
using CymeNia.Common.Logger;
using CymeNia.Installation.ThirdParty;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.Uninstallation;
using CymeNia.UniversalInstaller.Foundation.Interfaces;

namespace CymeNia.UniversalInstaller.Foundation.DriverInstallation
{
    /// <summary>
    /// Installs and removes drivers one after another through the third-party installation
    /// service, the way PrerequisitesInstallationService does for its prerequisites.
    /// </summary>
    [UsedImplicitly]
    public sealed class DriverInstallationService : IDriverInstallationService
    {
        /// <summary>
        /// The fixed set reported through SupportedDrivers. The install and uninstall methods
        /// accept whatever list the caller passes and do not check it against this set.
        /// </summary>
        private static readonly IReadOnlyCollection<ThirdParties> Drivers = new[]
        {
            ThirdParties.AmbirDs687IdCardScanner,
            ThirdParties.AmbirDs687ixIdCardScanner,
            ThirdParties.DigitalPersonaFingerprint,
            ThirdParties.DymoLabelPrinter,
            ThirdParties.EpsonReceiptPrinter,
            ThirdParties.MotorolaCoreScanner,
            ThirdParties.SignaturePad,
            ThirdParties.Way2CallDialer
        };

        private readonly IThirdPartyInstallationService _thirdPartyInstallationService;
        private readonly IAppInstallationDiskSpaceManager _appInstallationDiskSpaceManager;

        public DriverInstallationService(IThirdPartyInstallationService thirdPartyInstallationService,
                                         IAppInstallationDiskSpaceManager appInstallationDiskSpaceManager)
        {
            _thirdPartyInstallationService = thirdPartyInstallationService;
            _appInstallationDiskSpaceManager = appInstallationDiskSpaceManager;
        }

        /// <summary>
        /// Returns the same array instance on every call.
        /// </summary>
        public IReadOnlyCollection<ThirdParties> SupportedDrivers => Drivers;

        public bool CheckIfDriverInstalled(ThirdParties driver)
        {
            return _thirdPartyInstallationService.CheckIfThirdPartyInstalled(driver);
        }

        /// <summary>
        /// Without the drivers' free space every driver fails and none is tried. Each driver's
        /// reports are forwarded as they come, with the finished lists of that moment; the callback
        /// is awaited after each driver.
        /// </summary>
        public async Task<DriversInstallationResult> InstallDriversAsync(IReadOnlyCollection<ThirdParties> drivers, IProgress<DriversInstallationProgress> progress, Func<bool, Task> onDriverInstallationCompleted)
        {
            // Both lists are filled in the order of the input and are the very lists placed in the
            // result.
            var installedDrivers = new List<ThirdParties>();
            var failedToInstallDrivers = new List<ThirdParties>();

            // Checked once for the whole batch, not before each driver.
            var freeSpaceCheckResult = _appInstallationDiskSpaceManager.CheckIfNotEnoughFreeSpaceOnSystemDriveToInstallDrivers();
            if (freeSpaceCheckResult.IsFreeSpaceOnDriveBelowLimit)
            {
                LoggerContext.Current.LogWarning($"Not enough free space on {freeSpaceCheckResult.DriveName} to install drivers: {freeSpaceCheckResult.RequiredFreeSpace} bytes needed.");
                // The failed list is a copy of the input, so three requested drivers all show as
                // failed and none as installed. Neither progress nor the callback is invoked.
                return new DriversInstallationResult(installedDrivers, drivers.ToList());
            }

            foreach (var driver in drivers)
            {
                // ToList runs at report time, so each report holds snapshots that later Adds do
                // not change. The lambda captures the driver of this iteration.
                var driverProgress = new ForwardingProgress<InstallationProgress>(installationProgress =>
                    progress.Report(new DriversInstallationProgress(installedDrivers.ToList(), failedToInstallDrivers.ToList(), driver, installationProgress)));

                var installationResult = await _thirdPartyInstallationService.InstallThirdPartyAsync(driver, driverProgress);
                (installationResult.IsSuccessful ? installedDrivers : failedToInstallDrivers).Add(driver);

                // The driver is already in its list when the callback runs, but no progress report
                // is made for that; the next report comes from the next driver.
                await onDriverInstallationCompleted(installationResult.IsSuccessful);
            }

            return new DriversInstallationResult(installedDrivers, failedToInstallDrivers);
        }

        /// <summary>
        /// Follows the same flow as installation without the free-space check, so every driver is
        /// tried. The uninstall call yields a plain bool rather than a result object.
        /// </summary>
        public async Task<DriversUninstallationResult> UninstallDriversAsync(IReadOnlyCollection<ThirdParties> drivers, IProgress<DriversUninstallationProgress> progress, Func<bool, Task> onDriverUninstallationCompleted)
        {
            var uninstalledDrivers = new List<ThirdParties>();
            var failedToUninstallDrivers = new List<ThirdParties>();

            foreach (var driver in drivers)
            {
                var driverProgress = new ForwardingProgress<UninstallationProgress>(uninstallationProgress =>
                    progress.Report(new DriversUninstallationProgress(uninstalledDrivers.ToList(), failedToUninstallDrivers.ToList(), driver, uninstallationProgress)));

                var isUninstalled = await _thirdPartyInstallationService.UninstallThirdPartyAsync(driver, driverProgress);
                (isUninstalled ? uninstalledDrivers : failedToUninstallDrivers).Add(driver);

                // Awaited before the next driver is removed, so a slow callback delays the rest of
                // the batch.
                await onDriverUninstallationCompleted(isUninstalled);
            }

            return new DriversUninstallationResult(uninstalledDrivers, failedToUninstallDrivers);
        }

        /// <summary>
        /// Passes each report on at once, on the reporting thread, so they keep their order; the
        /// caller's own Progress posts them to its thread.
        /// </summary>
        private sealed class ForwardingProgress<T> : IProgress<T>
        {
            private readonly Action<T> _report;

            public ForwardingProgress(Action<T> report)
            {
                _report = report;
            }

            public void Report(T value)
            {
                _report(value);
            }
        }
    }
}
