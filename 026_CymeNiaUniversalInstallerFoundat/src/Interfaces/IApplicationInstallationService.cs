/*
 * Installs a batch of application controllers, reporting ApplicationsInstallationProgress and
 * returning which installed and which failed. It also reads one application's installed version as
 * an OperationResult and uninstalls one application asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.UniversalInstaller.Foundation.ApplicationInstallation;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IApplicationInstallationService
    {
        Task<ApplicationsInstallationResult> InstallApplicationsAsync(IReadOnlyCollection<IApplicationController> applications, IProgress<ApplicationsInstallationProgress> progressHandler);

        OperationResult<System.Version> GetInstalledApplicationVersion(IApplicationController application);

        Task<bool> UninstallApplicationAsync(IApplicationController application);
    }
}
