/*
 * Settings that decide where log files are read from, what the archives are named, and how far
 * back event logs reach.
 */
using System;

namespace CymeNia.Reporting.Configuration
{
    public interface IReportingConfiguration
    {
        string ConnectorLogsDirectory { get; }

        string ApplicationLogsDirectory { get; }

        string ApplicationLogsArchiveName { get; }

        TimeSpan EventLogsToIncludeInReportPeriod { get; }

        bool ShouldTrackIfOutgoingTrafficIsBlocked { get; }
    }
}
