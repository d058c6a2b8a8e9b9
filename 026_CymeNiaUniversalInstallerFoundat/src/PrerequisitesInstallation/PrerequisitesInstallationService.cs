/*
 * Works out which SQL Server Express 2014 prerequisites the selected applications need, then
 * installs them one after another while reporting progress. CheckIfShouldInstallPrerequisites adds
 * the Concierge Link, Time Tracker or Key Link server entry only when that application is selected
 * and the entry is not already installed. For each entry, InstallPrerequisitesAsync first
 * uninstalls it if it is in the uninstall-first set, then installs it and records success, or
 * failure with its error code. Each progress report carries the prerequisites that already
 * succeeded or failed, the one in progress and its own install progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;
using CymeNia.Installation.ThirdParty;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.Uninstallation;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;
using CymeNia.UniversalInstaller.Foundation.ThirdPartiesInstallation;

namespace CymeNia.UniversalInstaller.Foundation.PrerequisitesInstallation
{
    [UsedImplicitly]
    public class PrerequisitesInstallationService : IPrerequisitesInstallationService
    {
        /// <summary>
        /// Every prerequisite that CheckIfShouldInstallPrerequisites can return is listed here, so
        /// each one is uninstalled before it is installed.
        /// </summary>
        private static readonly IReadOnlyCollection<ThirdParties> ShouldUninstallBeforeInstallPrerequisites = new[]
                                                                                                            {
                                                                                                                ThirdParties.ClSqlServerExpress2014,
                                                                                                                ThirdParties.TtSqlServerExpress2014,
                                                                                                                ThirdParties.KlSqlServerExpress2014
                                                                                                            };

        private readonly IThirdPartyInstallationService _thirdPartyInstallationService;
        private readonly IUniversalInstallerFoundationConfiguration _universalInstallerFoundationConfiguration;

        public PrerequisitesInstallationService(IThirdPartyInstallationService thirdPartyInstallationService,
                                                IUniversalInstallerFoundationConfiguration universalInstallerFoundationConfiguration)
        {
            _thirdPartyInstallationService = thirdPartyInstallationService;
            _universalInstallerFoundationConfiguration = universalInstallerFoundationConfiguration;
        }

        public bool CheckIfShouldInstallPrerequisites(IReadOnlyCollection<IApplicationController> applications,
                                                      out IReadOnlyCollection<ThirdParties> prerequisites)
        {
            // This flag ends true exactly when at least one entry was added, so it always matches
            // a non-empty prerequisites list.
            var shouldInstallPrerequisites = false;

            var prerequisitesToInstall = new List<ThirdParties>();
            // The checks run in a fixed order, so the output is Concierge Link, Time Tracker, Key
            // Link for whichever apply, and each entry is added at most once even if an
            // application appears twice. For example, selecting Time Tracker and Key Link when
            // only Key Link's server is present yields [TtSqlServerExpress2014] and true.
            if (CheckIfShouldInstallClSqlServer(applications))
            {
                prerequisitesToInstall.Add(ThirdParties.ClSqlServerExpress2014);
                shouldInstallPrerequisites = true;
            }

            if (CheckIfShouldInstallTtSqlServer(applications))
            {
                prerequisitesToInstall.Add(ThirdParties.TtSqlServerExpress2014);
                shouldInstallPrerequisites = true;
            }

            if (CheckIfShouldInstallKlSqlServer(applications))
            {
                prerequisitesToInstall.Add(ThirdParties.KlSqlServerExpress2014);
                shouldInstallPrerequisites = true;
            }

            // An empty application collection gives false and an empty list, never null.
            prerequisites = prerequisitesToInstall;
            return shouldInstallPrerequisites;
        }

        public async Task<PrerequisitesInstallationResult> InstallPrerequisitesAsync(IReadOnlyCollection<ThirdParties> prerequisites,
                                                                                     IProgress<ThirdPartiesInstallationProgress> progress,
                                                                                     bool shouldStartInstallationInFullMode)
        {
            var prerequisitesInstallationInfos = new List<PrerequisiteInstallationInfo>();

            // Prerequisites are installed one at a time, and each is awaited before the next
            // starts. A failure does not stop the loop; it is only recorded.
            foreach (var prerequisite in prerequisites)
            {
                // A new handler is made for each prerequisite and captures that prerequisite and
                // the shared results list, so every report names the current item.
                var prerequisiteInstallationProgressHandler =
                    new Progress<InstallationProgress>(installationProgress =>
                    {
                        // The lists are rebuilt from the results gathered so far each time
                        // progress arrives. For the third of three items, after one success and
                        // one failure, the report holds one installed, one failed and the third as
                        // current.
                        IReadOnlyCollection<ThirdParties> installedPrerequisites =
                            prerequisitesInstallationInfos.Where(p => p.InstallationStatus == ThirdPartiesInstallationStatus.Successful)
                                                          .Select(p => p.Prerequisite)
                                                          .ToList();
                        IReadOnlyCollection<ThirdParties> failedPrerequisites =
                            prerequisitesInstallationInfos.Where(p => p.InstallationStatus == ThirdPartiesInstallationStatus.Failed)
                                                          .Select(p => p.Prerequisite)
                                                          .ToList();

                        var prerequisitesInstallationProgress =
                            new ThirdPartiesInstallationProgress(installedPrerequisites, failedPrerequisites, prerequisite, installationProgress);
                        progress.Report(prerequisitesInstallationProgress);
                    });

                var prerequisiteInstallationInfo =
                    await InstallPrerequisiteAsync(prerequisite, prerequisiteInstallationProgressHandler, shouldStartInstallationInFullMode);
                // Results are appended in processing order, which sets the order of the returned
                // collection.
                prerequisitesInstallationInfos.Add(prerequisiteInstallationInfo);
            }

            return new PrerequisitesInstallationResult(prerequisitesInstallationInfos);
        }

        private async Task<PrerequisiteInstallationInfo> InstallPrerequisiteAsync(ThirdParties prerequisite,
                                                                                  IProgress<InstallationProgress> prerequisiteInstallationProgressHandler,
                                                                                  bool shouldStartInstallationInFullMode)
        {
            // The uninstall runs before the install. Its outcome is not checked, and its progress
            // is discarded through an empty handler, so progress covers only the install phase.
            if (CheckIfShouldUninstallBeforeInstalling(prerequisite))
            {
                await _thirdPartyInstallationService.UninstallThirdPartyAsync(prerequisite,
                                                                              new Progress<UninstallationProgress>(p => { }));
            }

            // The full UI is forced when the caller asks for it; otherwise the configured default
            // mode for SQL Server Express 2014 is used.
            var prerequisiteInstallationResult =
                await
                    _thirdPartyInstallationService.InstallThirdPartyAsync(prerequisite,
                                                                          prerequisiteInstallationProgressHandler,
                                                                          true,
                                                                          shouldStartInstallationInFullMode
                                                                              ? InstallationUiMode.Full
                                                                              : _universalInstallerFoundationConfiguration
                                                                                  .DefaultSqlServerExpress2014InstallationUiMode);

            // Only failures carry an error code, which is taken from the third-party install
            // result.
            return prerequisiteInstallationResult.IsSuccessful
                ? PrerequisiteInstallationInfo.CreateSuccessful(prerequisite)
                : PrerequisiteInstallationInfo.CreateUnsuccessful(prerequisite, prerequisiteInstallationResult.ErrorCode);
        }

        private static bool CheckIfShouldUninstallBeforeInstalling(ThirdParties prerequisite)
        {
            return ShouldUninstallBeforeInstallPrerequisites.Contains(prerequisite);
        }

        private bool CheckIfShouldInstallClSqlServer(IEnumerable<IApplicationController> applications)
        {
            // The installed-state check is skipped entirely when Concierge Link is not among the
            // selected applications.
            if (!applications.Any(a => a.SupportedApplication == SupportedApplication.ConciergeLink))
            {
                return false; // Concierge Link is not being installed.
            }

            return !_thirdPartyInstallationService.CheckIfThirdPartyInstalled(ThirdParties.ClSqlServerExpress2014);
        }

        /// <summary>
        /// This follows the same rule as the Concierge Link check, for Time Tracker and its own
        /// server entry.
        /// </summary>
        private bool CheckIfShouldInstallTtSqlServer(IEnumerable<IApplicationController> applications)
        {
            if (!applications.Any(a => a.SupportedApplication == SupportedApplication.TimeTracker))
            {
                return false; // Time Tracker is not being installed.
            }

            return !_thirdPartyInstallationService.CheckIfThirdPartyInstalled(ThirdParties.TtSqlServerExpress2014);
        }

        /// <summary>
        /// This follows the same rule as the Concierge Link check, for Key Link and its own server
        /// entry.
        /// </summary>
        private bool CheckIfShouldInstallKlSqlServer(IEnumerable<IApplicationController> applications)
        {
            if (!applications.Any(a => a.SupportedApplication == SupportedApplication.KeyLink))
            {
                return false; // Key Link is not being installed.
            }

            return !_thirdPartyInstallationService.CheckIfThirdPartyInstalled(ThirdParties.KlSqlServerExpress2014);
        }
    }
}
