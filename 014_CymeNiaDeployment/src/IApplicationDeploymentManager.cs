/*
 * Contract reporting deployment state and current version, checking for an update asynchronously,
 * and starting one that can be flagged critical.
 */
namespace CymeNia.Deployment
{
    using System;
    using System.Threading.Tasks;
    using CymeNia.Common;

    public interface IApplicationDeploymentManager
    {
        bool IsNetworkDeployed { get; }

        Version CurrentVersion { get; }

        Task<OperationResult<ApplicationUpdateInfo>> CheckForUpdateAsync();

        Task<bool> StartUpdateAsync(bool isCritical = false);
    }
}
