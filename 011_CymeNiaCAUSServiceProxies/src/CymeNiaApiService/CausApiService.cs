/*
 * Wraps one remote OData-style API for devices, applications and modules: each public method
 * builds a relative query or key path, then hands it with an ApiResource value to the base class's
 * GetAsync, PostAsync, PutAsync or PatchAsync. The base class resolves that value through
 * GetResourcePathFor and GetSubscriptionKeyFor, which read ICausApiServiceConfiguration. Reads
 * unwrap the response's Value or return null when the response is null, and writes return the base
 * call's bool. GetNewDeviceIdAsync stores the new id in the device-id provider that
 * GetApplicationAsync reads and that the base class also receives, so device filters use whatever
 * id the provider holds at call time.
 */
using CymeNia.API;
using CymeNia.API.Authentication.Interfaces;
using CymeNia.API.Implementations;
using CymeNia.API.Interfaces;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Devices;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Module;
using CymeNia.CAUS.ServiceProxies.Configuration;
using CymeNia.Common.Annotations;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace CymeNia.CAUS.ServiceProxies.CymeNiaApiService
{
    [UsedImplicitly]
    public class CausApiService : ApiServiceBase<ApiResource>, ICausApiService
    {
        private readonly ICausApiServiceConfiguration _configuration;
        /// <summary>
        /// Shared with the base class; GetNewDeviceIdAsync writes its DeviceId and
        /// GetApplicationAsync reads it.
        /// </summary>
        private readonly IDeviceIdProvider _deviceIdProvider;
        private const string GetNewDeviceIdMethod = "RegisterNewDevice";
        /// <summary>
        /// {0} is the device id, inserted as given without quotes, e.g.
        /// DeviceXrefs?$filter=DeviceId eq 12.
        /// </summary>
        private const string GetDeviceApplicationXrefsForDeviceMethodPattern = "DeviceXrefs?$filter=DeviceId eq {0}";
        private const string CreateDeviceApplicationXrefMethod = "DeviceXrefs";
        /// <summary>
        /// Composite key path: {0} is the application id and {1} the device id, e.g.
        /// DeviceXrefs(3,12).
        /// </summary>
        private const string UpdateDeviceApplicationXrefMethod = "DeviceXrefs({0},{1})";
        private const string GetApplicationsMethod = "Applications";
        private const string UpdateApplicationMethod = "Applications({0})";

        /// <summary>
        /// Written across lines and always passed through FormatMethod before string.Format; {0}
        /// takes the optional Versions expand from GetFilteredVersionsExpand, which ends in a comma
        /// so it sits in front of DeviceXrefs, and GetActiveApplicationsAsync appends the $filter
        /// part afterwards.
        /// </summary>
        private const string GetActiveApplicationsMethodPattern = @"Applications?
                                                                        $select=Id,
                                                                                Name,
                                                                                MinVersionId,
                                                                                IsActive,
                                                                                CurrentVersionId&
                                                                        $expand={0}
                                                                                DeviceXrefs(
                                                                                    $select=ApplicationId,
                                                                                            DeviceId,
                                                                                            MaxVersionId;
                                                                                    $expand=MaxVersion
                                                                                ),
                                                                                MinVersion(
                                                                                    $expand=VersionDependencies(
                                                                                        $expand=DependsOnApplication
                                                                                    )
                                                                                ),
                                                                                CurrentVersion(
                                                                                    $expand=VersionDependencies(
                                                                                        $expand=DependsOnApplication
                                                                                    )
                                                                                )";

        /// <summary>
        /// Also collapsed by FormatMethod; {0} is the application id, {1} the device id that
        /// narrows the expanded DeviceXrefs, and {2} a filter from GetVersionFilter that narrows
        /// the expanded Versions to the installed one. Spaces such as those in 'Id eq {0}' survive
        /// because FormatMethod removes only spaces that follow a line break.
        /// </summary>
        private const string GetApplicationMethodPattern = @"Applications?
                                                                 $filter=Id eq {0}&
                                                                 $select=IsActive&
                                                                 $expand=MinVersion(
                                                                              $select=Id,
                                                                                      Major,
                                                                                      Minor,
                                                                                      BuildNumber,
                                                                                      Revision,
                                                                                      ReleaseDateYMD,
                                                                                      InstallUrl,
                                                                                      InstallConfigUrl
                                                                         ),
                                                                         DeviceXrefs(
                                                                             $filter=DeviceId eq {1};
                                                                             $expand=MaxVersion(
                                                                                 $select=Id,
                                                                                         Major,
                                                                                         Minor,
                                                                                         BuildNumber,
                                                                                         Revision,
                                                                                         ReleaseDateYMD,
                                                                                         InstallUrl,
                                                                                         InstallConfigUrl
                                                                             )
                                                                         ),
                                                                         Versions(
                                                                             $filter={2}
                                                                         )";

        private const string GetKeyLinkModuleMethod = "Properties?$select=KeyLink";

        /// <summary>
        /// {0} is the number of rows to skip and {1} the page size; callers append their own
        /// &amp;$filter part, e.g. skip 20 and take 10 give
        /// Versions?$expand=VersionDependencies&amp;$skip=20&amp;$top=10.
        /// </summary>
        private const string GetApplicationVersionsWithDependenciesMethod = "Versions?$expand=VersionDependencies&$skip={0}&$top={1}";
        private const string ApplicationVersionsMethod = "Versions";
        private const string UpdateApplicationVersionMethod = "Versions({0})";

        private const string ApplicationVersionDependenciesMethod = "VersionDependencies";
        /// <summary>
        /// {0} is the application version id and {1} the id of the application it depends on.
        /// </summary>
        private const string UpdateApplicationVersionDependencyMethod = "VersionDependencies({0},{1})";

        public CausApiService(
            IApiServiceConfiguration apiServiceConfiguration,
            IJsonSerializer jsonSerializer,
            IApiSessionService apiSessionService,
            IEnvironmentInfoService environmentInfoService,
            ICausApiServiceConfiguration configuration,
            IDeviceIdProvider deviceIdProvider)
            : base(jsonSerializer, apiSessionService, apiServiceConfiguration, environmentInfoService, deviceIdProvider)
        {
            _configuration = configuration;
            _deviceIdProvider = deviceIdProvider;
        }

        public async Task<GetNewDeviceIdResponseDataContract> GetNewDeviceIdAsync(string userAgent, string deviceName)
        {
            var requestDataContract = new GetNewDeviceIdRequestDataContract(userAgent, deviceName);
            var response = await PostAsync<GetNewDeviceIdResponseDataContract>(ApiResource.Devices, GetNewDeviceIdMethod, requestDataContract, true);
            // A null response leaves the provider's DeviceId unchanged; otherwise the returned
            // Value becomes the id that later device-specific queries use.
            if (response != null)
            {
                _deviceIdProvider.DeviceId = response.Value;
            }
            return response;
        }

        public async Task<IReadOnlyCollection<ApplicationDataContract>> GetApplicationsAsync(bool shouldIncludeInactive)
        {
            var method = GetApplicationsMethod;
            // Excluding inactive applications yields Applications?$filter=IsActive; including them
            // sends the bare collection path.
            if (!shouldIncludeInactive)
            {
                method += "?$filter=IsActive";
            }

            var response = await GetAsync<GetCollectionDataContract<ApplicationDataContract>>(
                ApiResource.Applications,
                method);

            return response?.Value;
        }

        public async Task<ApplicationDataContract> GetApplicationAsync(int applicationId, Version installedVersion)
        {
            // installedVersion must not be null, since GetVersionFilter reads its Major, Minor,
            // Build and Revision.
            var versionFilter = GetVersionFilter(applicationId, installedVersion);
            var method = string.Format(
                FormatMethod(GetApplicationMethodPattern),
                applicationId,
                _deviceIdProvider.DeviceId,
                versionFilter);

            var response = await GetAsync<GetCollectionDataContract<ApplicationDataContract>>(ApiResource.Applications, method);
            // SingleOrDefault gives null when no application matches the id and throws when the
            // service returns more than one.
            return response?.Value.SingleOrDefault();
        }

        public async Task<IReadOnlyCollection<ApplicationDataContract>> GetActiveApplicationsAsync(IReadOnlyCollection<int> applicationIds, IReadOnlyCollection<ApplicationVersionDataContract> versions)
        {
            // An empty versions collection yields an empty string, so the expand list starts
            // directly at DeviceXrefs.
            var filteredVersionsExpand = GetFilteredVersionsExpand(versions);
            // Example: ids {3,5} and no versions give the collapsed pattern followed by
            // &$filter=IsActive and (Id eq 3 or Id eq 5).
            var method = string.Format(FormatMethod(GetActiveApplicationsMethodPattern), filteredVersionsExpand)
                         + GetActiveApplicationsMethodFilter(applicationIds);

            var response = await GetAsync<GetCollectionDataContract<ApplicationDataContract>>(ApiResource.Applications, method);
            return response?.Value;
        }

        public async Task<IReadOnlyCollection<ApplicationVersionDataContract>> GetApplicationVersionsAsync(bool shouldIncludeInactive, IReadOnlyCollection<int> applicationIds, int skip, int take)
        {
            var method = string.Format(GetApplicationVersionsWithDependenciesMethod, skip, take);

            // Adds nothing when inactive versions are included and no ids are given, so all
            // versions are paged.
            method += GetApplicationVersionsMethodFilter(shouldIncludeInactive, applicationIds);

            var response = await GetAsync<GetCollectionDataContract<ApplicationVersionDataContract>>(ApiResource.Applications, method);
            return response?.Value;
        }

        public async Task<IReadOnlyCollection<ApplicationVersionDataContract>> GetApplicationVersionsByApplicationIdAsync(int applicationId, int skip, int take)
        {
            // Example: application 4, skip 0, take 50 give
            // Versions?$expand=VersionDependencies&$skip=0&$top=50&$filter=ApplicationId eq 4.
            var method = string.Format(GetApplicationVersionsWithDependenciesMethod, skip, take)
                         + string.Format("&$filter=ApplicationId eq {0}", applicationId);

            var response = await GetAsync<GetCollectionDataContract<ApplicationVersionDataContract>>(ApiResource.Applications, method);
            return response?.Value;
        }

        public async Task<IReadOnlyCollection<ApplicationDeviceXrefDataContract>> GetActiveApplicationDeviceXrefsForDeviceAsync(string deviceId)
        {
            // Filters only by DeviceId; the id text goes into the query unchanged.
            var method = string.Format(GetDeviceApplicationXrefsForDeviceMethodPattern, deviceId);
            var response = await GetAsync<GetCollectionDataContract<ApplicationDeviceXrefDataContract>>(ApiResource.Applications, method);
            return response?.Value;
        }

        public async Task<ModuleDataContract> GetKeyLinkModuleAsync()
        {
            var response = await GetAsync<ModulesInfoDataContract>(ApiResource.Modules, GetKeyLinkModuleMethod);

            // Null when the response is null or carries no KeyLink entry.
            return response?.KeyLink;
        }

        public async Task<bool> CreateApplicationDeviceXrefAsync(ApplicationDeviceXrefDataContract deviceApplicationXrefDataContract)
        {
            return await PostAsync(ApiResource.Applications, CreateDeviceApplicationXrefMethod, deviceApplicationXrefDataContract, false);
        }

        public async Task<bool> UpdateApplicationDeviceXrefAsync(ApplicationDeviceXrefDataContract applicationDeviceXrefDataContract)
        {
            // The key path comes from the contract itself, so its ApplicationId and DeviceId
            // choose which link is replaced.
            var method = string.Format(
                UpdateDeviceApplicationXrefMethod,
                applicationDeviceXrefDataContract.ApplicationId,
                applicationDeviceXrefDataContract.DeviceId);

            return await PutAsync(ApiResource.Applications, method, applicationDeviceXrefDataContract, false);
        }

        public async Task<bool> CreateApplicationVersionAsync(ApplicationVersionDataContract applicationVersionDataContract)
        {
            return await PostAsync(ApiResource.Applications, ApplicationVersionsMethod, applicationVersionDataContract, false);
        }

        public async Task<bool> UpdateApplicationVersionAsync(int applicationVersionId, ApplicationVersionDataContract applicationVersionDataContract)
        {
            var method = string.Format(UpdateApplicationVersionMethod, applicationVersionId);
            return await PutAsync(ApiResource.Applications, method, applicationVersionDataContract, false);
        }

        public async Task<bool> CreateApplicationVersionDependencyAsync(ApplicationVersionDependencyDataContract applicationVersionDependencyDataContract)
        {
            return await PostAsync(ApiResource.Applications, ApplicationVersionDependenciesMethod, applicationVersionDependencyDataContract, false);
        }

        public async Task<bool> UpdateApplicationVersionDependencyAsync(int applicationVersionId, int dependsOnApplicationId, ApplicationVersionDependencyDataContract applicationVersionDependencyDataContract)
        {
            var method = string.Format(UpdateApplicationVersionDependencyMethod, applicationVersionId, dependsOnApplicationId);
            return await PutAsync(ApiResource.Applications, method, applicationVersionDependencyDataContract, false);
        }

        public async Task<bool> UpdateApplicationAsync(int applicationId, UpdateApplicationDataContract updateApplicationDataContract)
        {
            var method = string.Format(UpdateApplicationMethod, applicationId);
            // Uses PatchAsync where the other updates use PutAsync, and sends an
            // UpdateApplicationDataContract rather than an ApplicationDataContract.
            return await PatchAsync(ApiResource.Applications, method, updateApplicationDataContract, false);
        }

        /// <summary>
        /// Builds the optional &amp;$filter suffix for GetApplicationVersionsAsync from the
        /// active-only flag and the id list. No ids and active-only gives
        /// &amp;$filter=Application/IsActive; no ids with inactive included gives an empty string;
        /// ids {7,9} active-only give &amp;$filter=Application/IsActive And (ApplicationId eq 7 or
        /// ApplicationId eq 9); ids with inactive included drop the IsActive part. applicationIds
        /// must not be null.
        /// </summary>
        private static string GetApplicationVersionsMethodFilter(bool shouldIncludeInactive, IReadOnlyCollection<int> applicationIds)
        {
            if (applicationIds.Count == 0)
            {
                if (!shouldIncludeInactive)
                {
                    return "&$filter=Application/IsActive";
                }
                return string.Empty;
            }

            var applicationIdFilter = GetParameterEqualsFilter("ApplicationId", applicationIds);
            if (!shouldIncludeInactive)
            {
                return $"&$filter=Application/IsActive And ({applicationIdFilter})";
            }
            return $"&$filter={applicationIdFilter}";
        }

        /// <summary>
        /// Always filters on IsActive; a non-empty id list is OR-ed inside parentheses so the and
        /// applies to the whole list.
        /// </summary>
        private static string GetActiveApplicationsMethodFilter(IReadOnlyCollection<int> applicationIds)
        {
            if (applicationIds.Count == 0)
            {
                return "&$filter=IsActive";
            }

            var applicationIdFilter = GetParameterEqualsFilter("Id", applicationIds);

            return $"&$filter=IsActive and ({applicationIdFilter})";
        }

        /// <summary>
        /// Produces an expand item that restricts Versions to any of the given application/version
        /// pairs, ending in a comma so it can precede the next expand item; empty input gives an
        /// empty string and leaves the expand list unchanged. Two pairs give Versions($filter=(...)
        /// or (...)),.
        /// </summary>
        private static string GetFilteredVersionsExpand(IReadOnlyCollection<ApplicationVersionDataContract> versions)
        {
            if (!versions.Any())
            {
                return string.Empty;
            }

            var versionFilters = versions.Select(v => GetVersionFilter(v.ApplicationId, v.Version)).ToList();

            var versionFIltersString = string.Join(" or ", versionFilters);

            return $"Versions($filter={versionFIltersString}),";
        }

        private static string GetVersionFilter(int applicationId, Version version)
        {
            return string.Format(
                "(ApplicationId eq {0} and Major eq '{1}' and Minor eq '{2}' and Revision eq '{3}' and BuildNumber eq '{4}')",
                applicationId,
                version.Major,
                version.Minor,
                version.Revision,
                version.Build);
        }

        /// <summary>
        /// Joins one 'parameter eq value' term per value with or, using each value's ToString; an
        /// empty collection yields an empty string, which both callers avoid by handling Count 0
        /// separately.
        /// </summary>
        private static string GetParameterEqualsFilter<T>(string parameter, IReadOnlyCollection<T> values)
        {
            var valuesFilters = values.Select(v => $"{parameter} eq {v}").ToList();
            var filtersString = string.Join(" or ", valuesFilters);

            return filtersString;
        }

        /// <summary>
        /// Removes every Environment.NewLine followed by one or more spaces, turning the indented
        /// verbatim patterns into one line such as Applications?$select=Id,Name,...; line breaks in
        /// a pattern are removed only when they equal Environment.NewLine, and spaces not preceded
        /// by a line break are kept.
        /// </summary>
        private static string FormatMethod(string method)
        {
            var regexNewLineWithSpaces = Environment.NewLine + @" +";
            return Regex.Replace(method, regexNewLineWithSpaces, string.Empty);
        }

        /// <summary>
        /// Called by the base class to turn an ApiResource into its configured path; a value
        /// outside the three members, such as (ApiResource)5, reaches the throw below.
        /// </summary>
        protected override string GetResourcePathFor(ApiResource apiResource)
        {
            switch (apiResource)
            {
                case ApiResource.Devices:
                    return _configuration.DevicesResourcePath;

                case ApiResource.Applications:
                    return _configuration.ApplicationsResourcePath;

                case ApiResource.Modules:
                    return _configuration.ModulesResourcePath;
            }

            throw new ArgumentOutOfRangeException(nameof(apiResource), apiResource, null);
        }

        /// <summary>
        /// Same mapping for the per-resource subscription key, with the same exception for values
        /// outside the enum.
        /// </summary>
        protected override string GetSubscriptionKeyFor(ApiResource apiResource)
        {
            switch (apiResource)
            {
                case ApiResource.Devices:
                    return _configuration.DevicesSubscriptionKey;

                case ApiResource.Applications:
                    return _configuration.ApplicationsSubscriptionKey;

                case ApiResource.Modules:
                    return _configuration.ModulesSubscriptionKey;
            }

            throw new ArgumentOutOfRangeException(nameof(apiResource), apiResource, null);
        }
    }
}
