/*
 * Carries the drivers chosen for removal into the uninstallation page. It also holds a callback
 * that the page calls with the drivers that were removed and those that failed.
 */
namespace CymeNia.UniversalInstaller.UI.ViewModels.DriverUninstallation
{
    using System;
    using System.Collections.Generic;
    using CymeNia.Installation.ThirdParty;

    public class DriversUninstallationNavigationParameter
    {
        private readonly Action<IReadOnlyCollection<ThirdParties>, IReadOnlyCollection<ThirdParties>> _onUninstallationFinishedAction;

        public IReadOnlyCollection<ThirdParties> DriversToUninstall { get; }

        public DriversUninstallationNavigationParameter(
            IReadOnlyCollection<ThirdParties> drivers,
            Action<IReadOnlyCollection<ThirdParties>, IReadOnlyCollection<ThirdParties>> uninstallationFinishedAction)
        {
            this.DriversToUninstall = drivers;
            this._onUninstallationFinishedAction = uninstallationFinishedAction;
        }

        /// <summary>
        /// Forwards both result lists, in that order, to the callback given to the constructor.
        /// </summary>
        public void OnUninstallationFinished(IReadOnlyCollection<ThirdParties> uninstalledDrivers, IReadOnlyCollection<ThirdParties> failedToUninstallDrivers)
        {
            this._onUninstallationFinishedAction.Invoke(uninstalledDrivers, failedToUninstallDrivers);
        }
    }
}
