/*
 * The contract for one application: its SupportedApplication kind, icon, name and installation log
 * file name. It gives the available and installed versions wrapped in OperationResult, plus launch
 * and asynchronous uninstall, each returning a bool.
 */
using System.Threading.Tasks;
using CymeNia.Common;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IApplicationController
    {
        SupportedApplication SupportedApplication { get; }

        byte[] Icon { get; }

        string Name { get; }

        string InstallationLogFileName { get; }

        OperationResult<IApplicationVersionController> GetAvailableVersion();

        OperationResult<IApplicationVersionController> GetInstalledVersion();

        bool LaunchApplication();

        Task<bool> UninstallAsync();
    }
}
