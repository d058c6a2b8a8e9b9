using System;
using CymeNia.UniversalInstaller.Foundation.SoftwareManagement;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    /// <summary>
    /// The driver page requests plus the Connector uninstall page request.
    /// </summary>
    public interface IInstallationRequestService : IDriverInstallationRequestService
    {
        bool CheckIfUninstallConnectorPageRequested();

        void CancelUninstallConnectorPageRequest();

        event EventHandler<SoftwareManagementPageRequestedEventArgs> SoftwareManagementPageRequested;
    }
}
