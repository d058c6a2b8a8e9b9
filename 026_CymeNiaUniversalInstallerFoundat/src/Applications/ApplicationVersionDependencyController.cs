using System;
using CymeNia.UniversalInstaller.Foundation.Interfaces;

namespace CymeNia.UniversalInstaller.Foundation.Applications
{
    /// <summary>
    /// A version's need for another application, between a minimum and a maximum version, both
    /// included.
    /// </summary>
    internal sealed class ApplicationVersionDependencyController : IApplicationVersionDependencyController
    {
        public IApplicationController DependsOnApplication { get; }

        public IApplicationVersionController MinDependencyVersion { get; }

        public IApplicationVersionController MaxDependencyVersion { get; }

        public ApplicationVersionDependencyController(IApplicationController dependsOnApplication,
                                                      IApplicationVersionController minDependencyVersion,
                                                      IApplicationVersionController maxDependencyVersion)
        {
            DependsOnApplication = dependsOnApplication;
            MinDependencyVersion = minDependencyVersion;
            MaxDependencyVersion = maxDependencyVersion;
        }

        /// <summary>
        /// Only when the version offered now lies in the range.
        /// </summary>
        public bool CheckIfCanBeInstalled()
        {
            var availableVersionResult = DependsOnApplication.GetAvailableVersion();
            return availableVersionResult.IsSuccessful && CheckIfWithinRange(availableVersionResult.Result.Version);
        }

        /// <summary>
        /// When the application is missing or its installed version lies outside the range.
        /// </summary>
        public bool CheckIfShouldBeInstalled()
        {
            var installedVersionResult = DependsOnApplication.GetInstalledVersion();
            return !installedVersionResult.IsSuccessful || !CheckIfWithinRange(installedVersionResult.Result.Version);
        }

        private bool CheckIfWithinRange(Version version)
        {
            return version >= MinDependencyVersion.Version && version <= MaxDependencyVersion.Version;
        }
    }
}
