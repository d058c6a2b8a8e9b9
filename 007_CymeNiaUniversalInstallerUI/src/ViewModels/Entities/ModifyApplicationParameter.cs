/*
 * Holds two optional page requests as read-only values, a flag for the driver-uninstall page and a
 * nullable third-party value for the driver-install page, both unset by default.
 */
using CymeNia.Installation.ThirdParty;

namespace CymeNia.UniversalInstaller.UI.ViewModels.Entities
{
    public sealed class ModifyApplicationParameter
    {
        public bool UninstallDriverPageRequested { get; }

        public ThirdParties? InstallDriverPageRequested { get; }

        public ModifyApplicationParameter(bool uninstallDriverPageRequested = false, ThirdParties? installDriverRequested = null)
        {
            UninstallDriverPageRequested = uninstallDriverPageRequested;
            InstallDriverPageRequested = installDriverRequested;
        }
    }
}
