using System;
using System.Collections.Generic;
using CymeNia.Installation.ThirdParty;

namespace CymeNia.UniversalInstaller.UI.ViewModels.DriverInstallation
{
    /// <summary>
    /// Carries the selected drivers to the installation screen, along with the callback that
    /// receives the installed and failed lists when installation ends.
    /// </summary>
    public class DriversInstallationNavigationParameter
    {
        public IReadOnlyCollection<ThirdParties> DriversToInstall { get; }

        public Action<IReadOnlyCollection<ThirdParties>, IReadOnlyCollection<ThirdParties>> OnInstallationFinished { get; }

        public DriversInstallationNavigationParameter(
            IReadOnlyCollection<ThirdParties> drivers,
            Action<IReadOnlyCollection<ThirdParties>, IReadOnlyCollection<ThirdParties>> installationFinishedAction)
        {
            DriversToInstall = drivers;
            OnInstallationFinished = installationFinishedAction;
        }
    }
}
