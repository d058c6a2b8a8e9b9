/*
 * Decides which third-party prerequisites a set of application controllers needs and installs
 * them, reporting ThirdPartiesInstallationProgress.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.Foundation.PrerequisitesInstallation;
using CymeNia.UniversalInstaller.Foundation.ThirdPartiesInstallation;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    /// <summary>
    /// The SQL Server Express instances the selected applications need.
    /// </summary>
    public interface IPrerequisitesInstallationService
    {
        /// <summary>
        /// Returns whether installation is needed and passes the chosen third parties out through
        /// the out parameter.
        /// </summary>
        bool CheckIfShouldInstallPrerequisites(IReadOnlyCollection<IApplicationController> applications, out IReadOnlyCollection<ThirdParties> prerequisites);

        Task<PrerequisitesInstallationResult> InstallPrerequisitesAsync(IReadOnlyCollection<ThirdParties> prerequisites, IProgress<ThirdPartiesInstallationProgress> progress, bool shouldStartInstallationInFullMode);
    }
}
