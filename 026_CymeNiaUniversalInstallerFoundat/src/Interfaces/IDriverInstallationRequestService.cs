/*
 * Handles requests to show the install or uninstall drivers page. New requests arrive as argument
 * arrays; the install check returns the requested ThirdParties, or null.
 */
using CymeNia.Installation.ThirdParty;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IDriverInstallationRequestService
    {
        bool CheckIfUninstallDriversPageRequested();

        ThirdParties? CheckIfInstallDriversPageRequested();

        void CancelUninstallDriversPageRequest();

        void CancelInstallDriversPageRequest();

        bool OnNewRequestReceived(string[] args);
    }
}
