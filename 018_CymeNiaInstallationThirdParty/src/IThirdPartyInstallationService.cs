using System;
using System.Threading.Tasks;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.Installation.Installers;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation;

namespace CymeNia.Installation.ThirdParty
{
    /// <summary>
    /// Service that checks, installs and uninstalls each third party.
    /// </summary>
    public interface IThirdPartyInstallationService
    {
        bool CheckIfThirdPartyInstalled(ThirdParties thirdParty);

        /// <summary>
        /// When the flag is true, the start of the download is retried. The UI mode is used by the
        /// installers that take one (SQL Server Express).
        /// </summary>
        Task<InstallationResult> InstallThirdPartyAsync(ThirdParties thirdParty, IProgress<InstallationProgress> progress,
            bool shouldRetryStartDownloadThirdParty = false, InstallationUiMode installationUiMode = InstallationUiMode.Silent);

        Task<bool> UninstallThirdPartyAsync(ThirdParties thirdParty, IProgress<UninstallationProgress> progress);
    }
}
