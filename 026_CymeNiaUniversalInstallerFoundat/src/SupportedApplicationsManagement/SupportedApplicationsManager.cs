/*
 * Maps the configured application kinds to the product API's numeric application ids, and tells
 * which configured kind, if any, an API Application stands for. Both public methods read the
 * configuration's SupportedApplications again on every call. Each kind is turned into an id
 * through the single switch in GetApplicationId, so a new kind needs a case there before it can be
 * configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CymeNia.CAUS.ServiceProxies.CymeNiaApiService.DataContracts.Applications;
using CymeNia.Common.Annotations;
using CymeNia.UniversalInstaller.DomainModel.Entities;
using CymeNia.UniversalInstaller.Foundation.Interfaces;

namespace CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement
{
    /// <summary>
    /// The configured application kinds, matched to the product API's application ids.
    /// </summary>
    [UsedImplicitly]
    public class SupportedApplicationsManager : ISupportedApplicationsManager
    {
        private readonly IUniversalInstallerFoundationConfiguration _configuration;

        public SupportedApplicationsManager(IUniversalInstallerFoundationConfiguration configuration)
        {
            _configuration = configuration;
        }

        public IReadOnlyCollection<int> GetSupportedApplicationIds()
        {
            // The ids follow the setting's order, and a kind listed twice gives its id twice; an
            // empty setting gives an empty list.
            return _configuration.SupportedApplications.Select(GetApplicationId).ToList();
        }

        public SupportedApplication? DetectApplicationSupported(Application application)
        {
            // The first configured kind whose id equals application.Id wins, e.g. a setting of
            // "Connector,KeyLink" and an application carrying KeyLinkId returns KeyLink after one
            // miss; no match returns null.
            foreach (var supportedApplication in _configuration.SupportedApplications)
            {
                if (GetApplicationId(supportedApplication) == application.Id)
                {
                    return supportedApplication;
                }
            }

            return null;
        }

        private static int GetApplicationId(SupportedApplication supportedApplication)
        {
            switch (supportedApplication)
            {
                case SupportedApplication.Connector:
                    return ApplicationIdentifiers.ConnectorId;
                case SupportedApplication.ConciergeLink:
                    return ApplicationIdentifiers.ConciergeLinkId;
                case SupportedApplication.TimeTracker:
                    return ApplicationIdentifiers.TimeTrackerId;
                case SupportedApplication.KeyLink:
                    return ApplicationIdentifiers.KeyLinkId;
                // A kind without a case throws here, which aborts the whole public call, not just
                // that entry.
                default:
                    throw new ArgumentOutOfRangeException(nameof(supportedApplication), supportedApplication, null);
            }
        }
    }
}
