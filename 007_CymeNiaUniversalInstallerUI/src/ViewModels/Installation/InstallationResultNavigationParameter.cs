/*
 * Bundles the outcome of an installation run for the result page: installed and failed
 * applications, installed and failed drivers, and a callback to run when the user finishes. The
 * two shorter constructors cover the app-only and driver-only cases. Each fills the other pair
 * with new empty lists, so the unused pair is never null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CymeNia.Installation.ThirdParty;
using CymeNia.UniversalInstaller.Foundation.Interfaces;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Installation
{
    public class InstallationResultNavigationParameter
    {
        private readonly Action _finishAction;

        public IReadOnlyCollection<IApplicationController> InstalledApps { get; }

        public IReadOnlyCollection<IApplicationController> FailedToInstallApps { get; }

        public IReadOnlyCollection<ThirdParties> InstalledDrivers { get; }

        public IReadOnlyCollection<ThirdParties> FailedToInstallDrivers { get; }

        /// <summary>
        /// App-only overload. The driver lists become empty, so the result page has no driver
        /// entries to show.
        /// </summary>
        public InstallationResultNavigationParameter(
            IReadOnlyCollection<IApplicationController> installedApps, 
            IReadOnlyCollection<IApplicationController> failedToInstallApps, 
            Action finishAction)
            : this(installedApps, failedToInstallApps, Enumerable.Empty<ThirdParties>().ToList(), Enumerable.Empty<ThirdParties>().ToList(), finishAction)
        { }

        /// <summary>
        /// Driver-only overload. With both app lists empty, the result page sets
        /// ShouldShowResultsOfDriverInstallation to true because no app was installed.
        /// </summary>
        public InstallationResultNavigationParameter(
            IReadOnlyCollection<ThirdParties> installedDrivers, 
            IReadOnlyCollection<ThirdParties> failedToInstallDrivers,
            Action finishAction)
            : this(Enumerable.Empty<IApplicationController>().ToList(), Enumerable.Empty<IApplicationController>().ToList(), installedDrivers, failedToInstallDrivers, finishAction)
        { }

        public InstallationResultNavigationParameter(
            IReadOnlyCollection<IApplicationController> installedApps, 
            IReadOnlyCollection<IApplicationController> failedToInstallApps, 
            IReadOnlyCollection<ThirdParties> installedDrivers, 
            IReadOnlyCollection<ThirdParties> failedToInstallDrivers,
            Action finishAction)
        {
            InstalledApps = installedApps;
            FailedToInstallApps = failedToInstallApps;
            InstalledDrivers = installedDrivers;
            FailedToInstallDrivers = failedToInstallDrivers;
            _finishAction = finishAction;
        }

        /// <summary>
        /// Called by the result page's finish command after it has tried to launch each installed
        /// app marked for launch.
        /// </summary>
        public void OnFinished()
        {
            _finishAction();
        }
    }
}
