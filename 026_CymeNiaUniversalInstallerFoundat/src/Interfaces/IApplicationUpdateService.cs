/*
 * Update checking: one flag tells whether a check can run and one whether it should. An
 * asynchronous check returns ApplicationUpdateInfo, and StartUpdateAsync begins the update.
 */
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.Deployment;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IApplicationUpdateService
    {
        bool CanCheckForUpdate { get; }

        bool ShouldCheckForAppUpdate { get; }

        Task<OperationResult<ApplicationUpdateInfo>> CheckForUpdateAsync();

        Task<bool> StartUpdateAsync();
    }
}
