/*
 * Contract for an API client covering sign-in, token refresh, device registration, and reading and
 * writing applications, versions, version dependencies and application-device links. Reads return
 * read-only collections and writes report success as a bool. The client receives a device id
 * through SetDeviceId, and SessionExpired lets callers react when a session ends.
 */
using System;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Devices;

namespace CymeNia.CAUS.ServiceProxies
{
  public interface ICymeNiaApiService
  {
    /// <summary>
    /// Takes the id as a string, the same type as GetNewDeviceIdResponseDataContract.Value, while
    /// ApplicationDeviceXrefDataContract holds DeviceId as a Guid.
    /// </summary>
    void SetDeviceId(string deviceId);

    event EventHandler SessionExpired;

    System.Threading.Tasks.Task<AuthenticationResponse> AuthenticateAsync(string username, string password);

    /// <summary>
    /// Takes a refresh token and yields the same AuthenticationResponse type as AuthenticateAsync.
    /// </summary>
    System.Threading.Tasks.Task<AuthenticationResponse> RefreshAccessTokenAsync(string refreshToken);

    System.Threading.Tasks.Task<GetNewDeviceIdResponseDataContract> GetNewDeviceIdAsync(string userAgent, string deviceName);

    System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<ApplicationDataContract>> GetApplicationsAsync(
      bool shouldIncludeInactive);

    /// <summary>
    /// The skip and take arguments page the results, and applicationIds limits them to the listed
    /// applications.
    /// </summary>
    System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<ApplicationVersionDataContract>> GetApplicationVersionsAsync(
      bool shouldIncludeInactive, 
      System.Collections.Generic.IReadOnlyCollection<int> applicationIds,
      int skip,
      int take);

    System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<ApplicationVersionDataContract>> GetApplicationVersionsByApplicationIdAsync(
      int applicationId,
      int skip,
      int take);

    System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<ApplicationDeviceXrefDataContract>> GetActiveApplicationDeviceXrefsForDeviceAsync(string deviceId);

    System.Threading.Tasks.Task<bool> CreateApplicationDeviceXrefAsync(ApplicationDeviceXrefDataContract applicationDeviceXrefDataContract);

    System.Threading.Tasks.Task<bool> UpdateApplicationDeviceXrefAsync(ApplicationDeviceXrefDataContract applicationDeviceXrefDataContract);

    System.Threading.Tasks.Task<bool> CreateApplicationVersionAsync(ApplicationVersionDataContract applicationVersionDataContract);

    /// <summary>
    /// Updates take the key apart from the contract: a version id here, a version id plus a
    /// depended-on application id for dependencies, and an application id for
    /// UpdateApplicationAsync.
    /// </summary>
    System.Threading.Tasks.Task<bool> UpdateApplicationVersionAsync(int applicationVersionId, ApplicationVersionDataContract applicationVersionDataContract);

    System.Threading.Tasks.Task<bool> CreateApplicationVersionDependencyAsync(
      ApplicationVersionDependencyDataContract applicationVersionDependencyDataContract);

    System.Threading.Tasks.Task<bool> UpdateApplicationVersionDependencyAsync(int applicationVersionId, 
      int dependsOnApplicationId, 
      ApplicationVersionDependencyDataContract applicationVersionDependencyDataContract);

    System.Threading.Tasks.Task<bool> UpdateApplicationAsync(
      int applicationId,
      UpdateApplicationDataContract updateApplicationDataContract);
  }
}
