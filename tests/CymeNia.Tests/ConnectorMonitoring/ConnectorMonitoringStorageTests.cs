/*
 * Checks that ConnectorMonitoringStorage keeps a stop reason for each application service, with an
 * optional requested start delay and the UTC stop time. Resetting one service is expected to leave
 * the other service's record untouched. The storage is built on RegistryEditor,
 * EnvironmentInfoService and the JSON serializer over the temporary registry. The constructor
 * deletes the service key under LocalMachine, so every test begins with nothing stored.
 */
using System;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
using CymeNia.Connector.Monitoring.ConnectorMonitoring;
using CymeNia.Connector.Monitoring.Interfaces;
using CymeNia.Tests.Support;
using Xunit;

namespace CymeNia.Tests.ConnectorMonitoring
{
    public class ConnectorMonitoringStorageTests
    {
        private readonly IConnectorMonitoringStorage _storage;

        public ConnectorMonitoringStorageTests()
        {
            TestEnvironment.UseTemporaryRegistry();
            var registryEditor = new RegistryEditor();
            registryEditor.DeleteRegistryKey(@"SOFTWARE\CymeNia\Connector Monitoring Service", RegistryHive.LocalMachine);
            _storage = new ConnectorMonitoringStorage(registryEditor, new EnvironmentInfoService(registryEditor), new NewtonsoftJsonSerializer());
        }

        [Fact]
        public void StoresReadsAndResetsAServiceStopReason()
        {
            var before = DateTime.UtcNow;
            _storage.StoreStopReason(ApplicationService.Connector, ApplicationServiceStopReason.Update, TimeSpan.FromMinutes(5));
            // No delay is passed for this service, so its RequestedStartTimeSpan is expected to
            // read back as null.
            _storage.StoreStopReason(ApplicationService.ConciergeLinkSyncService, ApplicationServiceStopReason.Uninstall);

            Assert.True(_storage.TryGetStopInfo(ApplicationService.Connector, out var stopInfo));
            Assert.Equal(ApplicationServiceStopReason.Update, stopInfo.StopReason);
            Assert.Equal(TimeSpan.FromMinutes(5), stopInfo.RequestedStartTimeSpan);
            // The stop time is taken in UTC while StoreStopReason runs. The accepted range has one
            // second of slack on each side of the test's own clock readings.
            Assert.InRange(stopInfo.StopDateTime, before.AddSeconds(-1), DateTime.UtcNow.AddSeconds(1));

            _storage.ResetStopReason(ApplicationService.Connector);

            // After a reset, TryGetStopInfo returns false and sets stopInfo to null.
            Assert.False(_storage.TryGetStopInfo(ApplicationService.Connector, out stopInfo));
            Assert.Null(stopInfo);
            Assert.True(_storage.TryGetStopInfo(ApplicationService.ConciergeLinkSyncService, out stopInfo));
            Assert.Equal(ApplicationServiceStopReason.Uninstall, stopInfo.StopReason);
            Assert.Null(stopInfo.RequestedStartTimeSpan);
        }

        [Fact]
        public void NothingStoredReadsAsNoStopReasonAndResetDoesNothing()
        {
            // Resetting a service that has nothing stored is expected not to throw.
            _storage.ResetStopReason(ApplicationService.ConciergeLinkSyncService);

            Assert.False(_storage.TryGetStopInfo(ApplicationService.ConciergeLinkSyncService, out var stopInfo));
            Assert.Null(stopInfo);
        }
    }
}
