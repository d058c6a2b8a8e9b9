namespace CymeNia.Connector.Monitoring.ConnectorMonitoring;

/// <summary>
/// Defines the reason of stop of the service. It is used by the CymeNia Connector Monitoring Service to restore the service if required.
/// </summary>
public enum ApplicationServiceStopReason
{
    /// <summary>
    /// In this case will be restored depending on the service deployment status - in any state except 'Stopped', in 'Running' or 'Paused' state.
    /// </summary>
    ManagerStop,

    /// <summary>
    /// In this case the service won't be restored.
    /// </summary>
    ManagerStopMonitor,

    /// <summary>
    /// In this case waits for the update to complete.
    /// </summary>
    Update,

    /// <summary>
    /// In this case waits till the driver installation completed.
    /// Connector Monitoring Service setup should be closed silently - without return code SUCCESS to continue after Connector Monitoring Service is stopped.
    /// </summary>
    DriverInstallation,

    /// <summary>
    /// In this case the service won't be restored.
    /// </summary>
    Uninstall,
}
