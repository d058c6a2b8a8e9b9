/*
 * Declares the asynchronous operations CausApiService implements against the remote API:
 * registering a device; reading applications, versions, device links and the KeyLink module; and
 * creating or updating links, versions, version dependencies and applications. In CausApiService,
 * collection reads resolve to null when the response is null, and each write resolves to the bool
 * its base request returns.
 */
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Devices;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Module;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CymeNia.CAUS.ServiceProxies
{
    public interface ICausApiService
    {
        Task<GetNewDeviceIdResponseDataContract> GetNewDeviceIdAsync(string userAgent, string deviceName);

        Task<IReadOnlyCollection<ApplicationDataContract>> GetApplicationsAsync(bool shouldIncludeInactive);

        /// <summary>
        /// In CausApiService this resolves to null when no application matches and faults when more
        /// than one does; installedVersion must not be null.
        /// </summary>
        Task<ApplicationDataContract> GetApplicationAsync(int applicationId, Version installedVersion);

        Task<IReadOnlyCollection<ApplicationDataContract>> GetActiveApplicationsAsync(IReadOnlyCollection<int> applicationIds, IReadOnlyCollection<ApplicationVersionDataContract> versions);

        /// <summary>
        /// skip and take page the results; an empty applicationIds collection applies no id filter.
        /// </summary>
        Task<IReadOnlyCollection<ApplicationVersionDataContract>> GetApplicationVersionsAsync(bool shouldIncludeInactive, IReadOnlyCollection<int> applicationIds, int skip, int take);

        Task<IReadOnlyCollection<ApplicationVersionDataContract>> GetApplicationVersionsByApplicationIdAsync(int applicationId, int skip, int take);

        Task<IReadOnlyCollection<ApplicationDeviceXrefDataContract>> GetActiveApplicationDeviceXrefsForDeviceAsync(string deviceId);

        Task<ModuleDataContract> GetKeyLinkModuleAsync();

        Task<bool> CreateApplicationDeviceXrefAsync(ApplicationDeviceXrefDataContract applicationDeviceXrefDataContract);

        Task<bool> UpdateApplicationDeviceXrefAsync(ApplicationDeviceXrefDataContract applicationDeviceXrefDataContract);

        Task<bool> CreateApplicationVersionAsync(ApplicationVersionDataContract applicationVersionDataContract);

        Task<bool> UpdateApplicationVersionAsync(int applicationVersionId, ApplicationVersionDataContract applicationVersionDataContract);

        Task<bool> CreateApplicationVersionDependencyAsync(ApplicationVersionDependencyDataContract applicationVersionDependencyDataContract);

        Task<bool> UpdateApplicationVersionDependencyAsync(int applicationVersionId, int dependsOnApplicationId, ApplicationVersionDependencyDataContract applicationVersionDependencyDataContract);

        Task<bool> UpdateApplicationAsync(int applicationId, UpdateApplicationDataContract updateApplicationDataContract);
    }
}
