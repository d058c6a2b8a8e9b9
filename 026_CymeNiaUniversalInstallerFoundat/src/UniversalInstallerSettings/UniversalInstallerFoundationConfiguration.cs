/*
 * Exposes the installer's settings by reading Settings.Default on each property access, so nothing
 * is cached and every read sees the current value. URL settings are parsed into a new Uri on each
 * read. SupportedApplications also splits and parses its comma-separated setting on each read:
 * names are trimmed and empty entries are skipped, so "Connector, KeyLink," gives two kinds. An
 * unknown name makes Enum.Parse throw ArgumentException on every read. Only the
 * ShouldCheckForAppUpdate setter and Upgrade write, and both save at once. IsConfigUpgradeRequired
 * is the flag that Upgrade clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CymeNia.Common.Annotations;
using CymeNia.Installation.ThirdParty.Installation;
using CymeNia.UniversalInstaller.Foundation.Interfaces;
using CymeNia.UniversalInstaller.Foundation.Properties;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.UniversalInstallerSettings
{
    /// <summary>
    /// Read-through to Settings.Default; URLs become a new Uri on each read.
    /// </summary>
    [UsedImplicitly]
    public class UniversalInstallerFoundationConfiguration : IUniversalInstallerFoundationConfiguration
    {
        /// <summary>
        /// A user setting: the setter saves right away, so the choice survives a restart.
        /// </summary>
        public bool ShouldCheckForAppUpdate
        {
            get { return Settings.Default.ShouldCheckForAppUpdate; }
            set
            {
                Settings.Default.ShouldCheckForAppUpdate = value;
                // Save writes every changed user setting, not only this one.
                Settings.Default.Save();
            }
        }

        public bool IsAnalyticsEnabled => Settings.Default.IsAnalyticsEnabled;
        public bool IsConfigUpgradeRequired => Settings.Default.IsConfigUpgradeRequired;
        public string SupportPhoneNumber => Settings.Default.SupportPhoneNumber;
        public string SupportPhoneNumberInternational => Settings.Default.SupportPhoneNumberInternational;
        public string SupportPhoneNumberExtension => Settings.Default.SupportPhoneNumberExtension;
        /// <summary>
        /// An invalid or relative URL throws UriFormatException at the read that uses it, not when
        /// the application starts; the same holds for every Uri property here.
        /// </summary>
        public Uri TermsUri => new Uri(Settings.Default.TermsUrl);
        public Uri PrivacyUri => new Uri(Settings.Default.PrivacyUrl);
        public Uri CymeNiaSiteUri => new Uri(Settings.Default.CymeNiaSiteUrl);
        public string CymeNiaSiteName => Settings.Default.CymeNiaSiteName;
        public DateTime SupportWorkTimeStart => Settings.Default.SupportWorkTimeStart;
        public DateTime SupportWorkTimeEnd => Settings.Default.SupportWorkTimeEnd;
        public string BlcWindowsServiceName => Settings.Default.BlcWindowsServiceName;

        /// <summary>
        /// The setting is a comma-separated list of SupportedApplication names, e.g.
        /// "Connector,KeyLink".
        /// </summary>
        public IReadOnlyCollection<SupportedApplication> SupportedApplications =>
            Settings.Default.SupportedApplications.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(name => (SupportedApplication)Enum.Parse(typeof(SupportedApplication), name.Trim()))
                    .ToList();

        public Uri ConciergeLinkLearnMoreUri => new Uri(Settings.Default.ConciergeLinkLearnMoreUrl);
        public Uri ConnectorLearnMoreUri => new Uri(Settings.Default.ConnectorLearnMoreUrl);
        public Uri TimeTrackerLearnMoreUri => new Uri(Settings.Default.TimeTrackerLearnMoreUrl);
        public InstallationUiMode DefaultSqlServerExpress2014InstallationUiMode => Settings.Default.DefaultSqlServerExpress2014InstallationUiMode;
        /// <summary>
        /// These limits are byte counts taken as stored, with no unit conversion, e.g. a stored
        /// 1073741824 means 1 GiB.
        /// </summary>
        public long DriversAvailableFreeSpaceLimitBytes => Settings.Default.DriversAvailableFreeSpaceLimitBytes;
        public long WarningLowDiskSpaceLimitBytes => Settings.Default.WarningLowDiskSpaceLimitBytes;
        public long ConciergeLinkAvailableFreeSpaceLimitBytes => Settings.Default.ConciergeLinkAvailableFreeSpaceLimitBytes;
        public long ConnectorAvailableFreeSpaceLimitBytes => Settings.Default.ConnectorAvailableFreeSpaceLimitBytes;
        public long TimeTrackerAvailableFreeSpaceLimitBytes => Settings.Default.TimeTrackerAvailableFreeSpaceLimitBytes;
        public long KeyLinkAvailableFreeSpaceLimitBytes => Settings.Default.KeyLinkAvailableFreeSpaceLimitBytes;

        /// <summary>
        /// Carries the user settings over from the previous version, then clears the flag so the
        /// upgrade runs once.
        /// </summary>
        public void Upgrade()
        {
            Settings.Default.Upgrade();
            // The flag is cleared after Upgrade because Upgrade may copy the previous version's
            // value of this setting over whatever was set before it.
            Settings.Default.IsConfigUpgradeRequired = false;
            // Without this save, the copied values and the cleared flag would be lost at exit, and
            // the upgrade would run again at the next start.
            Settings.Default.Save();
        }
    }
}
