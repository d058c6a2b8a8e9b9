/*
 * Turns the product API's application and version records into controller objects for the
 * applications that the supported-applications manager lists. GetApplicationsAsync first reads the
 * supported ids, then fetches all applications and, page by page, the versions of those ids. It
 * maps each supported application, with its own versions and their dependency ids, into an
 * Application entity and wraps that entity in an ApplicationController. Every controller of one
 * load is handed the same list and the service itself. Nothing is cached between calls, so each
 * call repeats all API requests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CymeNia.CAUS.ServiceProxies;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications;
using CymeNia.Common;
using CymeNia.Common.Annotations;
using CymeNia.Common.Logger;
using CymeNia.UniversalInstaller.DomainModel.Entities;
using CymeNia.UniversalInstaller.Foundation.Interfaces;

namespace CymeNia.UniversalInstaller.Foundation.Applications
{
    /// <summary>
    /// Loads the supported applications and their versions from the product API. Each load builds
    /// new controllers, which refer to one another for dependencies.
    /// </summary>
    [UsedImplicitly]
    public class ApplicationService : IInternalApplicationService
    {
        /// <summary>
        /// A page holding exactly this many items triggers another request. So 250 versions take
        /// three calls (100, 100, 50), and 200 versions also take three, the last one coming back
        /// empty.
        /// </summary>
        private const int VersionsPageSize = 100;

        private readonly ICymeNiaApiService _cymeNiaApiService;
        private readonly ISupportedApplicationsManager _supportedApplicationsManager;
        /// <summary>
        /// The icon provider, launcher factory and installation service are only passed on to each
        /// controller; this class never calls them itself.
        /// </summary>
        private readonly IApplicationIconProvider _applicationIconProvider;
        private readonly IApplicationLauncherFactory _applicationLauncherFactory;
        private readonly IApplicationInstallationService _applicationInstallationService;

        public ApplicationService(ICymeNiaApiService cymeNiaApiService,
                                  ISupportedApplicationsManager supportedApplicationsManager,
                                  IApplicationIconProvider applicationIconProvider,
                                  IApplicationLauncherFactory applicationLauncherFactory,
                                  IApplicationInstallationService applicationInstallationService)
        {
            _cymeNiaApiService = cymeNiaApiService;
            _supportedApplicationsManager = supportedApplicationsManager;
            _applicationIconProvider = applicationIconProvider;
            _applicationLauncherFactory = applicationLauncherFactory;
            _applicationInstallationService = applicationInstallationService;
        }

        /// <summary>
        /// Only active applications and versions are asked for. The API client answers null for
        /// any failed call, which makes the whole load unsuccessful.
        /// </summary>
        public async Task<OperationResult<IReadOnlyCollection<IApplicationController>>> GetApplicationsAsync()
        {
            // The same ids restrict the version request and filter the applications kept below, so
            // an application the API returns outside this set is dropped.
            var supportedApplicationIds = _supportedApplicationsManager.GetSupportedApplicationIds();

            // The two requests run one after the other, applications first; they are not started
            // in parallel.
            var applicationDataContracts = await _cymeNiaApiService.GetApplicationsAsync(false);
            var versionDataContracts = await GetApplicationVersionsAsync(supportedApplicationIds);
            // Both results are checked only after both calls have finished, so a failed
            // application request still goes through the whole version paging.
            if (applicationDataContracts == null || versionDataContracts == null)
            {
                LoggerContext.Current.LogWarning("Failed to load the applications from the product API.");
                return OperationResult<IReadOnlyCollection<IApplicationController>>.CreateUnsuccessful();
            }

            // The list is passed to each controller while it is still being filled. Controllers
            // built early therefore see the later ones once the loop has finished.
            var applicationControllers = new List<ApplicationController>();
            foreach (var applicationDataContract in applicationDataContracts.Where(a => supportedApplicationIds.Contains(a.Id)))
            {
                // Each application receives only the versions whose ApplicationId equals its Id;
                // versions with other ids are left unused.
                var application = CreateApplication(applicationDataContract, versionDataContracts);
                applicationControllers.Add(new ApplicationController(application,
                                                                     _supportedApplicationsManager.DetectApplicationSupported(application).Value,
                                                                     applicationControllers,
                                                                     this,
                                                                     _applicationIconProvider,
                                                                     _applicationLauncherFactory,
                                                                     _applicationInstallationService));
            }

            // No matching application still counts as success and yields an empty collection.
            return OperationResult.CreateSuccessful<IReadOnlyCollection<IApplicationController>>(applicationControllers);
        }

        /// <summary>
        /// The version the API marks as current; null when it is not among the loaded versions.
        /// </summary>
        public ApplicationVersion GetAvailableApplicationVersion(Application application)
        {
            // Reads only the entity loaded earlier and makes no API call. With CurrentVersionId 7
            // and loaded version ids 5 and 6, it returns null.
            return application.Versions.FirstOrDefault(v => v.Id == application.CurrentVersionId);
        }

        /// <summary>
        /// Reads page after page until a page comes back short; null when any page fails.
        /// </summary>
        private async Task<IReadOnlyCollection<ApplicationVersionDataContract>> GetApplicationVersionsAsync(IReadOnlyCollection<int> applicationIds)
        {
            // versions.Count also serves as the offset of the next request: after two full pages
            // the third call starts at 200.
            var versions = new List<ApplicationVersionDataContract>();
            IReadOnlyCollection<ApplicationVersionDataContract> page;
            do
            {
                page = await _cymeNiaApiService.GetApplicationVersionsAsync(false, applicationIds, versions.Count, VersionsPageSize);
                if (page == null)
                {
                    // Pages already read are discarded, so a partial list is never returned.
                    return null;
                }

                versions.AddRange(page);
            }
            while (page.Count == VersionsPageSize);

            return versions;
        }

        /// <summary>
        /// Scans the whole version list once for every application, so the work grows with
        /// applications times versions.
        /// </summary>
        private static Application CreateApplication(ApplicationDataContract applicationDataContract, IEnumerable<ApplicationVersionDataContract> versionDataContracts)
        {
            return new Application
            {
                Id = applicationDataContract.Id,
                Name = applicationDataContract.Name,
                MinVersionId = applicationDataContract.MinVersionId,
                CurrentVersionId = applicationDataContract.CurrentVersionId,
                IsActive = applicationDataContract.IsActive,
                Versions = versionDataContracts.Where(v => v.ApplicationId == applicationDataContract.Id).Select(CreateApplicationVersion).ToList()
            };
        }

        /// <summary>
        /// The version number becomes text through ToString when present and stays null otherwise.
        /// Dependency ids are copied as plain ids and are not resolved to applications here.
        /// </summary>
        private static ApplicationVersion CreateApplicationVersion(ApplicationVersionDataContract versionDataContract)
        {
            return new ApplicationVersion
            {
                Id = versionDataContract.Id,
                ApplicationId = versionDataContract.ApplicationId,
                ReleaseDate = versionDataContract.ReleaseDate,
                InstallUrl = versionDataContract.InstallUrl,
                InstallConfigUrl = versionDataContract.InstallConfigUrl,
                Version = versionDataContract.Version?.ToString(),
                Dependencies = versionDataContract.VersionDependencies.Select(d => new ApplicationVersionDependency
                {
                    ApplicationVersionId = d.ApplicationVersionId,
                    DependsOnApplicationId = d.DependsOnApplicationId,
                    MinDependsOnVersionId = d.MinDependsOnVersionId,
                    MaxDependsOnVersionId = d.MaxDependsOnVersionId
                }).ToList()
            };
        }
    }
}
