/*
 * Exposes the reporting settings through IReportingConfiguration, reading each value from the
 * application settings on every access, so this class caches nothing.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.Reporting.Properties;

namespace CymeNia.Reporting.Configuration
{
    /// <summary>
    /// Provides reporting library configuration.
    /// </summary>
    [UsedImplicitly]
    public class ReportingConfiguration : IReportingConfiguration
    {
        /// <summary>
        /// Settings.Default is the single synchronized settings instance; application-scoped values
        /// fall back to their declared defaults when the configuration file supplies none.
        /// </summary>
        private static Settings Settings => Settings.Default;

        #region IReportingConfiguration implementation

        /// <inheritdoc />
        public string ConnectorLogsDirectory => Settings.ConnectorLogsDirectory;

        /// <inheritdoc />
        public string ApplicationLogsDirectory => Settings.ApplicationLogsDirectory;

        /// <inheritdoc />
        public string ApplicationLogsArchiveName => Settings.ApplicationLogsArchiveName;

        /// <inheritdoc />
        public TimeSpan EventLogsToIncludeInReportPeriod => Settings.EventLogsToIncludeInReportPeriod;

        /// <inheritdoc />
        public bool ShouldTrackIfOutgoingTrafficIsBlocked => Settings.ShouldTrackIfOutgoingTrafficIsBlocked;

        #endregion
    }
}
