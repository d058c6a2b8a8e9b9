namespace CymeNia.Connector.Monitoring.ConnectorMonitoring;

/// <summary>
/// Windows service.
/// </summary>
public enum ApplicationService
{
    /// <summary>
    /// Indicates CymeNia Connector Service.
    /// </summary>
    Connector,

    /// <summary>
    /// Indicates Concierge Link Sync Service.
    /// </summary>
    ConciergeLinkSyncService
}
