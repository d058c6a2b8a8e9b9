/*
 * Returns an application's icon bytes. It first asks the supported-applications manager which
 * SupportedApplication the domain Application is, then picks the matching resource getter. An
 * application with no match raises ApplicationException.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.UniversalInstaller.DomainModel.Entities;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;
using CymeNia.UniversalInstaller.Resources;

namespace CymeNia.UniversalInstaller.Foundation.ApplicationIcons
{
    [UsedImplicitly]
    public class ApplicationIconProvider : IApplicationIconProvider
    {
        private readonly IUniversalInstallerResourcesManager _universalInstallerResourcesManager;
        private readonly ISupportedApplicationsManager _supportedApplicationsManager;

        public ApplicationIconProvider(IUniversalInstallerResourcesManager universalInstallerResourcesManager, ISupportedApplicationsManager supportedApplicationsManager)
        {
            _universalInstallerResourcesManager = universalInstallerResourcesManager;
            _supportedApplicationsManager = supportedApplicationsManager;
        }

        public byte[] GetIcon(Application application)
        {
            SupportedApplication? supportedApplication = _supportedApplicationsManager.DetectApplicationSupported(application);
            // A null result from the manager means the application is not among the supported
            // ones.
            if (!supportedApplication.HasValue)
            {
                throw new ApplicationException("Application is not supported.");
            }

            switch (supportedApplication.Value)
            {
                case SupportedApplication.Connector:
                    return _universalInstallerResourcesManager.GetConnectorIcon();
                case SupportedApplication.ConciergeLink:
                    return _universalInstallerResourcesManager.GetConciergeLinkIcon();
                case SupportedApplication.TimeTracker:
                    return _universalInstallerResourcesManager.GetTimeTrackerIcon();
                case SupportedApplication.KeyLink:
                    return _universalInstallerResourcesManager.GetKeyLinkIcon();
                default:
                    // Reached only by a SupportedApplication value other than the four handled
                    // cases.
                    throw new ArgumentOutOfRangeException(nameof(supportedApplication));
            }
        }
    }
}
