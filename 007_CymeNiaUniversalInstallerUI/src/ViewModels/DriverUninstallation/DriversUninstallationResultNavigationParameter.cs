/*
 * Carries the outcome of an uninstallation run into the result page: the removed drivers, the
 * drivers that failed, and an action the page runs when the user finishes.
 */
namespace CymeNia.UniversalInstaller.UI.ViewModels.DriverUninstallation
{
    using System;
    using System.Collections.Generic;
    using CymeNia.Installation.ThirdParty;

    public class DriversUninstallationResultNavigationParameter
    {
        private readonly Action _finishAction;

        public IReadOnlyCollection<ThirdParties> UninstalledDrivers { get; }

        public IReadOnlyCollection<ThirdParties> FailedToUninstallDrivers { get; }

        public DriversUninstallationResultNavigationParameter(
            IReadOnlyCollection<ThirdParties> uninstalledDrivers,
            IReadOnlyCollection<ThirdParties> failedTouninstallDrivers,
            Action finishAction)
        {
            this.UninstalledDrivers = uninstalledDrivers;
            this.FailedToUninstallDrivers = failedTouninstallDrivers;
            this._finishAction = finishAction;
        }

        /// <summary>
        /// Runs the finish action passed in at construction; the result page calls this from its
        /// finish command.
        /// </summary>
        public void OnFinished()
        {
            this._finishAction.Invoke();
        }
    }
}
