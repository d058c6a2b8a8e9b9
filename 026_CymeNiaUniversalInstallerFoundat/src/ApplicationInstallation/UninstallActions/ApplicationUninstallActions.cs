/*
 * Chooses the custom action to run when a supported application is uninstalled, and defines the
 * two action types. Connector gets an action that stores an uninstall stop reason in the
 * monitoring storage and resets it on Revert. Concierge Link, Time Tracker and Key Link get an
 * action whose Execute and Revert do nothing, and any other enum value throws
 * ArgumentOutOfRangeException.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.Connector.Monitoring.ConnectorMonitoring;
using CymeNia.Connector.Monitoring.Interfaces;
using CymeNia.UniversalInstaller.Foundation.SupportedApplicationsManagement;

namespace CymeNia.UniversalInstaller.Foundation.ApplicationInstallation.UninstallActions
{
    /// <summary>
    /// On uninstall, records an uninstall stop reason for the Connector service. Revert clears that
    /// reason if the uninstall is rolled back.
    /// </summary>
    sealed class BlcUninstallAction : ICustomAction
    {
        private readonly IConnectorMonitoringStorage _monitoringStorage;

        public BlcUninstallAction(IConnectorMonitoringStorage monitoringStorage)
        {
            _monitoringStorage = monitoringStorage;
        }

        public void Execute()
        {
            _monitoringStorage.StoreStopReason(ApplicationService.Connector, ApplicationServiceStopReason.Uninstall, null);
        }

        public void Revert()
        {
            _monitoringStorage.ResetStopReason(ApplicationService.Connector);
        }
    }

    /// <summary>
    /// This lets callers run Execute and Revert the same way for applications that need no extra
    /// uninstall step.
    /// </summary>
    sealed class EmptyAction : ICustomAction
    {
        public void Execute()
        {
            //Do nothing.
        }

        public void Revert()
        {
            //Do nothing.
        }
    }

    [UsedImplicitly]
    public sealed class AppUninstallCommandFactory : IAppUninstallCommandFactory
    {
        private readonly IConnectorMonitoringStorage _connectorMonitoringStorage;

        public AppUninstallCommandFactory(IConnectorMonitoringStorage connectorMonitoringStorage)
        {
            _connectorMonitoringStorage = connectorMonitoringStorage;
        }

        /// <summary>
        /// A new action instance is built on each call, and the Connector action receives the
        /// factory's storage instance.
        /// </summary>
        public ICustomAction Create(SupportedApplication application)
        {
            switch (application)
            {
                case SupportedApplication.Connector:
                    return new BlcUninstallAction(_connectorMonitoringStorage);

                case SupportedApplication.ConciergeLink:
                case SupportedApplication.TimeTracker:
                case SupportedApplication.KeyLink:
                    return new EmptyAction();

                default:
                    // Enum values not listed above end up here, so adding a SupportedApplication
                    // member without a case here makes the uninstall fail.
                    throw new ArgumentOutOfRangeException(nameof(application));
            }
        }
    }
}
