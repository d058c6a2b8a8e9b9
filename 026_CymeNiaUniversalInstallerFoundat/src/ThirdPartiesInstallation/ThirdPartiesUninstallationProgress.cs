/*
 * Immutable snapshot of a multi-component uninstallation in progress. It holds the third parties
 * already removed, those that failed to uninstall, the one being removed now, and that one's own
 * progress. The constructor assigns all four values without checking them, so null collections
 * reach the properties unchanged.
 */
using System.Collections.Generic;
using CymeNia.Installation.ThirdParty;
using CymeNia.Installation.ThirdParty.Uninstallation;

namespace CymeNia.UniversalInstaller.Foundation.ThirdPartiesInstallation
{
    public sealed class ThirdPartiesUninstallationProgress
    {
        public IReadOnlyCollection<ThirdParties> UninstalledThirdParties { get; }
        public IReadOnlyCollection<ThirdParties> FailedToUninstallThirdParties { get; }

        public ThirdParties CurrentlyUninstallingThirdParty { get; }

        /// <summary>
        /// Progress of the single component named by CurrentlyUninstallingThirdParty, not of the
        /// whole batch.
        /// </summary>
        public UninstallationProgress CurrentlyUninstallationThirdPartyProgress { get; }

        public ThirdPartiesUninstallationProgress(
            IReadOnlyCollection<ThirdParties> uninstalledThirdParties,
            IReadOnlyCollection<ThirdParties> failedToUninstallThirdParties,
            ThirdParties currentlyUninstallingThirdParty,
            UninstallationProgress currentlyUninstallationThirdPartyProgress
        )
        {
            UninstalledThirdParties = uninstalledThirdParties;
            FailedToUninstallThirdParties = failedToUninstallThirdParties;
            CurrentlyUninstallingThirdParty = currentlyUninstallingThirdParty;
            CurrentlyUninstallationThirdPartyProgress = currentlyUninstallationThirdPartyProgress;
        }
    }
}
