/*
 * Installer settings: update and analytics switches, support contact numbers and working hours,
 * site and legal links, a Windows service name and the supported applications. It also holds the
 * SQL Server Express 2014 installation UI mode and the free-space limits in bytes. It extends
 * IConfigurationUpdatable.
 */
using System;
using System.Collections.Generic;
using CymeNia.Common;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.Interfaces
{
    public interface IUniversalInstallerFoundationConfiguration : IConfigurationUpdatable
    {
        /// <summary>
        /// The only property with a setter, so callers can change it at run time.
        /// </summary>
        bool ShouldCheckForAppUpdate { get; set; }

        /// <summary>
        /// Read by UiAnalyticsService before each TrackView and TrackAction; false drops the event.
        /// </summary>
        bool IsAnalyticsEnabled { get; }

        bool IsConfigUpgradeRequired { get; }

        string SupportPhoneNumber { get; }

        string SupportPhoneNumberInternational { get; }

        string SupportPhoneNumberExtension { get; }

        Uri TermsUri { get; }

        Uri PrivacyUri { get; }

        Uri CymeNiaSiteUri { get; }

        string CymeNiaSiteName { get; }

        DateTime SupportWorkTimeStart { get; }

        DateTime SupportWorkTimeEnd { get; }

        string BlcWindowsServiceName { get; }

        /// <summary>
        /// Values come from the SupportedApplication enum, which has four members.
        /// </summary>
        IReadOnlyCollection<SupportedApplication> SupportedApplications { get; }

        Uri ConciergeLinkLearnMoreUri { get; }

        Uri ConnectorLearnMoreUri { get; }

        Uri TimeTrackerLearnMoreUri { get; }

        InstallationUiMode DefaultSqlServerExpress2014InstallationUiMode { get; }

        /// <summary>
        /// Free space, in bytes, the system drive must keep for drivers, for any application and
        /// for each application.
        /// </summary>
        long DriversAvailableFreeSpaceLimitBytes { get; }

        /// <summary>
        /// Measured in bytes, like the other space limits.
        /// </summary>
        long WarningLowDiskSpaceLimitBytes { get; }

        long ConciergeLinkAvailableFreeSpaceLimitBytes { get; }

        long ConnectorAvailableFreeSpaceLimitBytes { get; }

        long TimeTrackerAvailableFreeSpaceLimitBytes { get; }

        long KeyLinkAvailableFreeSpaceLimitBytes { get; }
    }
}
