/*
 * Maps each supported application to the name of its installation log file and also exposes every
 * one of those names as a single collection. GetApplicationInstallLogFileName answers for one
 * application, and InstallationLogFileNames serves callers that need all the names at once.
 */
using System;
using System.Collections.Generic;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.ApplicationInstallation
{
    public static class ApplicationInstallationLogNames
    {
        private const string ConnectorInstallLogFileName = @"ConnectorByCymeNiaInstall.log";
        private const string ConciergeInstallLogFileName = @"ConciergeLinkInstall.log";
        private const string KeyLinkInstallLogFileName = @"KeyLinkInstall.log";
        private const string TimeTrackerInstallLogFileName = @"TimeTrackerInstall.log";

        /// <summary>
        /// Holds all four names, one for each case handled in the switch below, but in a different
        /// order from that switch.
        /// </summary>
        public static readonly IReadOnlyCollection<string> InstallationLogFileNames = new List<string> {ConnectorInstallLogFileName, ConciergeInstallLogFileName, KeyLinkInstallLogFileName, TimeTrackerInstallLogFileName};

        public static string GetApplicationInstallLogFileName(SupportedApplication application)
        {
            switch (application)
            {
                case SupportedApplication.Connector:
                    return ConnectorInstallLogFileName;
                case SupportedApplication.ConciergeLink:
                    return ConciergeInstallLogFileName;
                case SupportedApplication.TimeTracker:
                    return TimeTrackerInstallLogFileName;
                case SupportedApplication.KeyLink:
                    return KeyLinkInstallLogFileName;
                default:
                    // An application value outside the four handled cases raises
                    // ArgumentOutOfRangeException rather than returning a name.
                    throw new ArgumentOutOfRangeException(nameof(application), application, null);
            }
        }
    }
}
