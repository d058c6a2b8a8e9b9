/*
 * Routes installed checks, installs and uninstalls of a third party to a per-product installer or
 * uninstaller made by the two injected factories. It then turns their status enums into the
 * results callers receive. Each call asks a factory for a new object, and the service keeps no
 * state beyond the two factories. Installation is logged and then downloaded and installed with
 * the chosen UI mode and retry flag. Uninstallation reports only whether the status was Succeeded.
 */
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.Uninstallation;
using CymeNia.Installation.ThirdParty.Uninstallation.Uninstallers;
using System;
using System.Threading.Tasks;
using CymeNia.Common.Annotations;
using CymeNia.Common.Logger;

namespace CymeNia.Installation.ThirdParty
{
    [UsedImplicitly]
    public sealed class ThirdPartyInstallationService : IThirdPartyInstallationService
    {
        private readonly IInstallerFactory _thirdPartyInstallerFactory;
        private readonly IUninstallerFactory _thirdPartyUninstallerFactory;

        public ThirdPartyInstallationService(IInstallerFactory thirdPartyInstallerFactory, IUninstallerFactory thirdPartyUninstallerFactory)
        {
            _thirdPartyInstallerFactory = thirdPartyInstallerFactory;
            _thirdPartyUninstallerFactory = thirdPartyUninstallerFactory;
        }

        public bool CheckIfThirdPartyInstalled(ThirdParties thirdParty)
        {
            // Uses the installer factory's one-argument Create, so the installed check comes from
            // the installer and not from the uninstaller side.
            return _thirdPartyInstallerFactory.Create(thirdParty).CheckIfInstalled();
        }

        /// <summary>
        /// Only InstallationStatus.Succeeded gives a successful result; any other status the
        /// installer reports gives an unsuccessful result with that status.
        /// </summary>
        public async Task<InstallationResult> InstallThirdPartyAsync(ThirdParties thirdParty, IProgress<InstallationProgress> progress,
                                                       bool shouldRetryStartDownloadThirdParty = false,
                                                       InstallationUiMode installationUiMode = InstallationUiMode.Silent)
        {
            LoggerContext.Current.Log(string.Format("Installing {0}...", thirdParty));

            // The retry flag and UI mode are passed through unchanged; progress reporting is left
            // entirely to the installer.
            var installationStatus = await _thirdPartyInstallerFactory.Create(thirdParty, installationUiMode).DownloadAndInstallAsync(progress, shouldRetryStartDownloadThirdParty);

            return installationStatus == InstallationStatus.Succeeded
                ? InstallationResult.CreateSuccessful()
                : InstallationResult.CreateUnsuccessful(installationStatus);
        }

        /// <summary>
        /// Reduces UninstallationStatus to a bool: Succeeded gives true and every other status
        /// gives false. Exceptions thrown while the factory builds the uninstaller reach the
        /// caller, because they happen before Uninstaller's own try block.
        /// </summary>
        public async Task<bool> UninstallThirdPartyAsync(ThirdParties thirdParty, IProgress<UninstallationProgress> progress)
        {
            var uninstallationStatus = await _thirdPartyUninstallerFactory.Create(thirdParty).UninstallAsync(progress);

            return uninstallationStatus == UninstallationStatus.Succeeded;
        }
    }
}
