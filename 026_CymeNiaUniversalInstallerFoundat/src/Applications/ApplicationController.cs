/*
 * Wraps one loaded Application with its SupportedApplication and answers for it: available and
 * installed versions, launch and uninstall. Version data comes from the application service or the
 * installation service and is turned into version controllers. CreateVersionController resolves
 * each dependency against the shared list of loaded controllers, so only controllers present in
 * that list when it runs can be matched. Errors while reading versions are logged and returned as
 * unsuccessful results; unsupported exception types still propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.UniversalInstaller.DomainModel.Entities;
using CymeNia.UniversalInstaller.Foundation.ApplicationInstallation;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.Applications
{
    /// <summary>
    /// One application of a load. The controllers of the same load are shared, so a dependency
    /// names the very controller the load returned.
    /// </summary>
    internal sealed class ApplicationController : IApplicationController
    {
        /// <summary>
        /// Shared by every controller of the same load and searched by application id when
        /// dependencies are built.
        /// </summary>
        private readonly IReadOnlyCollection<ApplicationController> _loadedApplications;
        private readonly IInternalApplicationService _applicationService;
        private readonly IApplicationIconProvider _applicationIconProvider;
        private readonly IApplicationLauncherFactory _applicationLauncherFactory;
        private readonly IApplicationInstallationService _applicationInstallationService;

        public Application Application { get; }

        public SupportedApplication SupportedApplication { get; }

        /// <summary>
        /// Fetched from the icon provider on every access; nothing is cached here.
        /// </summary>
        public byte[] Icon => _applicationIconProvider.GetIcon(Application);

        public string Name => Application.Name;

        public string InstallationLogFileName => ApplicationInstallationLogNames.GetApplicationInstallLogFileName(SupportedApplication);

        public ApplicationController(Application application,
                                     SupportedApplication supportedApplication,
                                     IReadOnlyCollection<ApplicationController> loadedApplications,
                                     IInternalApplicationService applicationService,
                                     IApplicationIconProvider applicationIconProvider,
                                     IApplicationLauncherFactory applicationLauncherFactory,
                                     IApplicationInstallationService applicationInstallationService)
        {
            Application = application;
            SupportedApplication = supportedApplication;
            _loadedApplications = loadedApplications;
            _applicationService = applicationService;
            _applicationIconProvider = applicationIconProvider;
            _applicationLauncherFactory = applicationLauncherFactory;
            _applicationInstallationService = applicationInstallationService;
        }

        /// <summary>
        /// A malformed version or install URL from the API gives an unsuccessful result.
        /// </summary>
        public OperationResult<IApplicationVersionController> GetAvailableVersion()
        {
            try
            {
                // A null version means none is offered; the result is unsuccessful without any log
                // entry.
                var applicationVersion = _applicationService.GetAvailableApplicationVersion(Application);
                if (applicationVersion == null)
                {
                    return OperationResult<IApplicationVersionController>.CreateUnsuccessful();
                }

                return OperationResult.CreateSuccessful<IApplicationVersionController>(CreateVersionController(applicationVersion));
            }
            catch (Exception ex) when (ex.IsCatchableExceptionType())
            {
                // Only exceptions that IsCatchableExceptionType accepts reach this branch; any
                // others propagate to the caller.
                LoggerContext.Current.LogWarning($"Failed to read the available version of {Name}.", ex);
                return OperationResult<IApplicationVersionController>.CreateUnsuccessful();
            }
        }

        /// <summary>
        /// The installed version is described by the matching loaded version, or by the version
        /// number alone when the API does not list it.
        /// </summary>
        public OperationResult<IApplicationVersionController> GetInstalledVersion()
        {
            // Unsuccessful when the installation service cannot read an installed version, which
            // returns before any matching is tried.
            var installedVersionResult = _applicationInstallationService.GetInstalledApplicationVersion(this);
            if (!installedVersionResult.IsSuccessful)
            {
                return OperationResult<IApplicationVersionController>.CreateUnsuccessful();
            }

            try
            {
                // Version texts that do not parse are skipped rather than raising an error; the
                // first match in list order wins.
                var knownVersion = Application.Versions.FirstOrDefault(v => CheckIfSameVersion(v.Version, installedVersionResult.Result));
                return knownVersion != null
                    ? OperationResult.CreateSuccessful<IApplicationVersionController>(CreateVersionController(knownVersion))
                    : OperationResult.CreateSuccessful<IApplicationVersionController>(new InstalledApplicationVersionController(installedVersionResult.Result));
            }
            catch (Exception ex) when (ex.IsCatchableExceptionType())
            {
                LoggerContext.Current.LogWarning($"Failed to read the installed version of {Name}.", ex);
                return OperationResult<IApplicationVersionController>.CreateUnsuccessful();
            }
        }

        public bool LaunchApplication()
        {
            // A new launcher is created from SupportedApplication on every call.
            return _applicationLauncherFactory.Create(SupportedApplication).LaunchApplication();
        }

        public Task<bool> UninstallAsync()
        {
            return _applicationInstallationService.UninstallApplicationAsync(this);
        }

        /// <summary>
        /// Returns null when the version id is not among this application's loaded versions.
        /// </summary>
        public IApplicationVersionController GetVersionController(int applicationVersionId)
        {
            var applicationVersion = Application.Versions.FirstOrDefault(v => v.Id == applicationVersionId);
            // The controller built here always has an empty dependency list, so resolving a
            // dependency never recurses into that dependency's own dependencies.
            return applicationVersion == null ? null : new ApplicationVersionsController(applicationVersion, new IApplicationVersionDependencyController[0]);
        }

        /// <summary>
        /// A dependency on an application that is not in this load, or on a version it does not
        /// list, cannot be offered and is left out.
        /// </summary>
        private ApplicationVersionsController CreateVersionController(ApplicationVersion applicationVersion)
        {
            var dependencies = new List<IApplicationVersionDependencyController>();
            foreach (var dependency in applicationVersion.Dependencies)
            {
                // Matched by Application.Id; if ids repeat, the first loaded controller wins.
                var dependsOnApplication = _loadedApplications.FirstOrDefault(a => a.Application.Id == dependency.DependsOnApplicationId);
                var minVersion = dependsOnApplication?.GetVersionController(dependency.MinDependsOnVersionId);
                var maxVersion = dependsOnApplication?.GetVersionController(dependency.MaxDependsOnVersionId);
                // Both bounds must resolve; a dependency whose min or max version id is unknown is
                // dropped as well.
                if (minVersion != null && maxVersion != null)
                {
                    dependencies.Add(new ApplicationVersionDependencyController(dependsOnApplication, minVersion, maxVersion));
                }
            }

            return new ApplicationVersionsController(applicationVersion, dependencies);
        }

        /// <summary>
        /// Missing parts count as 0, so "2.1" from the registry matches "2.1.0.0" from the API.
        /// </summary>
        private static bool CheckIfSameVersion(string versionText, Version installedVersion)
        {
            return Version.TryParse(versionText, out var version) && Normalize(version) == Normalize(installedVersion);
        }

        private static Version Normalize(Version version)
        {
            // Version reports -1 for an unset Build or Revision, and Math.Max turns that into 0.
            // Example: 2.1 has Build -1 and Revision -1, and becomes 2.1.0.0.
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }

        /// <summary>
        /// An installed version the API does not list: only its number is known.
        /// </summary>
        private sealed class InstalledApplicationVersionController : IApplicationVersionController
        {
            public Version Version { get; }

            /// <summary>
            /// Only the installed version number is known, so InstallUri is null and ReleaseDate is
            /// DateTime.MinValue.
            /// </summary>
            public Uri InstallUri => null;

            public DateTime ReleaseDate => default(DateTime);

            /// <summary>
            /// A single empty array created per instance, so callers always see no dependencies.
            /// </summary>
            public IReadOnlyCollection<IApplicationVersionDependencyController> Dependencies { get; } = new IApplicationVersionDependencyController[0];

            public InstalledApplicationVersionController(Version version)
            {
                Version = version;
            }
        }
    }
}
