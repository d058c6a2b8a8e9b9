/*
 * Carries which software-management page a request asked for; InstallationRequestService raises it
 * with the page matched from the request's arguments.
 */
using System;
using CymeNia.Common.Annotations;

namespace CymeNia.UniversalInstaller.Foundation.SoftwareManagement
{
    public sealed class SoftwareManagementPageRequestedEventArgs : EventArgs
    {
        public SoftwareManagementPage SoftwareManagementPage { get; }

        public SoftwareManagementPageRequestedEventArgs([NotNull] SoftwareManagementPage softwareManagementPage)
        {
            SoftwareManagementPage = softwareManagementPage;
        }
    }
}
