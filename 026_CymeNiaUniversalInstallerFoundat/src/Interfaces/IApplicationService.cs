/*
 * Asynchronously lists the application controllers, wrapped in an OperationResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CymeNia.Common;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IApplicationService
    {
        Task<OperationResult<IReadOnlyCollection<IApplicationController>>> GetApplicationsAsync();
    }
}
