using System;
using CymeNia.Connector.Monitoring.ConnectorMonitoring;

namespace CymeNia.Connector.Monitoring.Interfaces;

/// <summary>
/// Provides methods to store and retrieve stop mode information.
/// </summary>
public interface IConnectorMonitoringStorage
{
    /// <summary>
    /// Stores service stop mode.
    /// </summary>
    /// <param name="applicationService">The application service.</param>
    /// <param name="stopReason">The stop reason.</param>
    /// <param name="requestedStartTimeSpan">The time span the service should be delayed by before starting again.</param>
    void StoreStopReason(ApplicationService applicationService, ApplicationServiceStopReason stopReason, TimeSpan? requestedStartTimeSpan = null);

    /// <summary>
    /// Tries to get service stop mode.
    /// </summary>
    /// <param name="applicationService">The application service.</param>
    /// <param name="applicationServiceStopInfo">The application service stop info.</param>
    /// <returns>True if service stop mode was retrieved successfully.</returns>
    bool TryGetStopInfo(ApplicationService applicationService, out ApplicationServiceStopInfo? applicationServiceStopInfo);

    /// <summary>
    /// Resets service stop reason.
    /// </summary>
    /// <param name="applicationService">The application service.</param>
    void ResetStopReason(ApplicationService applicationService);
}
