namespace CymeNia.Connector.Monitoring.ConnectorMonitoring;

/// <summary>
/// Product component. Each application can contain more than one service.
/// </summary>
public enum Application
{
    /// <summary>
    /// Indicates CymeNia Connector application.
    /// </summary>
    Connector = 0,

    /// <summary>
    /// Indicates Key Link application.
    /// </summary>
    KeyLink = 1,

    /// <summary>
    /// Indicates Concierge Link application.
    /// </summary>
    ConciergeLink = 2,

    /// <summary>
    /// Indicates Time Tracker application.
    /// </summary>
    TimeTracker = 3
}
