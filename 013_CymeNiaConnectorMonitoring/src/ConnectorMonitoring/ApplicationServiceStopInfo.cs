using System;

namespace CymeNia.Connector.Monitoring.ConnectorMonitoring;

/// <summary>
/// Holds an information about stop reason.
/// </summary>
public sealed class ApplicationServiceStopInfo
{
    /// <summary>
    /// Gets or sets reason to stop.
    /// </summary>
    public ApplicationServiceStopReason StopReason { get; set; }

    /// <summary>
    /// Gets or sets date and time of the stop.
    /// </summary>
    public DateTime StopDateTime { get; set; }

    /// <summary>
    /// Gets or sets the time span the service should be delayed by before starting again.
    /// </summary>
    public TimeSpan? RequestedStartTimeSpan { get; set; }
}
