/*
 * Lists the supported drivers and checks whether a single driver is installed. It installs or
 * uninstalls a set of drivers, reporting progress and returning a result object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.Foundation.DriverInstallation;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IDriverInstallationService
    {
        IReadOnlyCollection<ThirdParties> SupportedDrivers { get; }

        bool CheckIfDriverInstalled(ThirdParties driver);

        /// <summary>
        /// After a driver finishes, the callback receives a bool and is awaited as a Task.
        /// </summary>
        Task<DriversInstallationResult> InstallDriversAsync(IReadOnlyCollection<ThirdParties> drivers, IProgress<DriversInstallationProgress> progress, Func<bool, Task> onDriverInstallationCompleted);

        Task<DriversUninstallationResult> UninstallDriversAsync(IReadOnlyCollection<ThirdParties> drivers, IProgress<DriversUninstallationProgress> progress, Func<bool, Task> onDriverUninstallationCompleted);
    }
}
