/*
 * Lists the ids of supported applications and maps a domain Application to its
 * SupportedApplication. It returns null when the application is not supported.
 */
using System.Collections.Generic;
using CymeNia.UniversalInstaller.DomainModel.Entities;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface ISupportedApplicationsManager
    {
        IReadOnlyCollection<int> GetSupportedApplicationIds();

        SupportedApplication? DetectApplicationSupported(Application application);
    }
}
