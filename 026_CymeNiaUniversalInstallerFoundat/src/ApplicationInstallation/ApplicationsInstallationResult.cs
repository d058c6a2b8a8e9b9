/*
 * Holds the outcome of a batch install: the controllers that installed and those that failed. The
 * constructor stores both collections as given, with no null checks and no copy.
 */
using System.Collections.Generic;
using CymeNia.UniversalInstaller.Foundation.Interfaces;

namespace CymeNia.UniversalInstaller.Foundation.ApplicationInstallation
{
    public sealed class ApplicationsInstallationResult
    {
        public IReadOnlyCollection<IApplicationController> InstalledApplications { get; }

        public IReadOnlyCollection<IApplicationController> FailedToInstallApplications { get; }

        public ApplicationsInstallationResult(IReadOnlyCollection<IApplicationController> installedApplications, IReadOnlyCollection<IApplicationController> failedToInstallApplications)
        {
            InstalledApplications = installedApplications;
            FailedToInstallApplications = failedToInstallApplications;
        }
    }
}
