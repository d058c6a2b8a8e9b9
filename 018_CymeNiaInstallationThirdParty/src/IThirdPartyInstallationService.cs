using System;
using System.Threading.Tasks;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.Installation.ThirdParty.ThirdPartyInstalledCheck;
using CymeNia.Installation.ThirdParty.Uninstallation;

namespace CymeNia.Installation.ThirdParty
{
    /// <summary>
    /// Service that checks, installs and uninstalls each third party. Results are plain bools.
    /// </summary>
    public interface IThirdPartyInstallationService
    {
        bool CheckIfThirdPartyInstalled(ThirdParties thirdParty);

        /// <summary>
        /// When the flag is true, the start of the download is retried.
        /// </summary>
        Task<bool> InstallThirdPartyAsync(ThirdParties thirdParty, IProgress<InstallationProgress> progress,
            bool shouldRetryStartDownloadThirdParty = false);

        Task<bool> UninstallThirdPartyAsync(ThirdParties thirdParty, IProgress<UninstallationProgress> progress);
    }
}
