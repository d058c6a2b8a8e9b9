/*
 * Immutable snapshot of a multi-component installation in progress. It holds the third parties
 * already installed, those that failed, the one being installed now, and that one's own progress.
 * The constructor assigns all four values without checking them, so null collections pass straight
 * through to the properties.
 */
using System.Collections.Generic;
using CymeNia.Installation.ThirdParty;
using CymeNia.Installation.ThirdParty.Installation;

namespace CymeNia.UniversalInstaller.Foundation.ThirdPartiesInstallation
{
    public sealed class ThirdPartiesInstallationProgress
    {
        public IReadOnlyCollection<ThirdParties> InstalledThirdParties { get; }
        public IReadOnlyCollection<ThirdParties> FailedToInstallThirdParties { get; }
        public ThirdParties CurrentlyInstallingThirdParty { get; }
        /// <summary>
        /// Progress of the single component named by CurrentlyInstallingThirdParty, not of the
        /// whole batch.
        /// </summary>
        public InstallationProgress CurrentlyInstallationThirdPartyProgress { get; }

        public ThirdPartiesInstallationProgress(
            IReadOnlyCollection<ThirdParties> installedThirdParties,
            IReadOnlyCollection<ThirdParties> failedToInstallThirdParties,
            ThirdParties currentlyInstallingThirdParty,
            InstallationProgress currentlyInstallationThirdPartyProgress
        )
        {
            InstalledThirdParties = installedThirdParties;
            FailedToInstallThirdParties = failedToInstallThirdParties;
            CurrentlyInstallingThirdParty = currentlyInstallingThirdParty;
            CurrentlyInstallationThirdPartyProgress = currentlyInstallationThirdPartyProgress;
        }
    }
}
