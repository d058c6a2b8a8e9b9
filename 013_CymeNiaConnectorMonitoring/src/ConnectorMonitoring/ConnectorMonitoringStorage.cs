/*
 * Keeps one JSON-serialized stop record per Windows service in the local machine registry, each
 * service under its own value beneath a single shared key. StoreStopReason stamps the record with
 * the injected service's current UTC time, serializes it and writes it, creating the key first if
 * needed. TryGetStopInfo reads that value back and deserializes it, returning false with a null
 * record when the value is missing or empty, or when deserialization throws a catchable exception.
 * ResetStopReason deletes only the value of the given service. GetRegistryValueName is the single
 * mapping from service to value name that all three paths use.
 */
using System;
using CymeNia.Common.Annotations;
using CymeNia.Common.Extensions;
using CymeNia.Common.Logger;
using CymeNia.Common.RegistryManagement;
using CymeNia.Common.Serializers;
using CymeNia.Common.SystemUtilities;
using CymeNia.Connector.Monitoring.Interfaces;

namespace CymeNia.Connector.Monitoring.ConnectorMonitoring;

/// <summary>
///  Default implementation of <seealso cref="IConnectorMonitoringStorage"/>.
/// </summary>
[UsedImplicitly]
public class ConnectorMonitoringStorage : IConnectorMonitoringStorage
{
    /// <summary>
    /// Both services share this key, so code that removes the key itself would also erase the other
    /// service's record.
    /// </summary>
    private const string ConnectorMonitoringRegistryKeyName = @"SOFTWARE\CymeNia\Connector Monitoring Service";
    private const string ConnectorStopInfoRegistryValueName = "ConnectorStopInfo";
    private const string ClSyncServiceStopInfoRegistryValueName = "ClSyncServiceStopInfo";

    private readonly IRegistryEditor _registryEditor;
    private readonly IEnvironmentInfoService _environmentInfoService;
    private readonly IJsonSerializer _jsonSerializer;

    /// <summary>
    /// Initializes instance of <see cref="ConnectorMonitoringStorage"/>.
    /// </summary>
    /// <param name="registryEditor">The registry editor.</param>
    /// <param name="environmentInfoService">The environment info service.</param>
    /// <param name="jsonSerializer">The json serializer.</param>
    public ConnectorMonitoringStorage(IRegistryEditor registryEditor,
        IEnvironmentInfoService environmentInfoService,
        IJsonSerializer jsonSerializer)
    {
        _registryEditor = registryEditor;
        _environmentInfoService = environmentInfoService;
        _jsonSerializer = jsonSerializer;
    }

    /// <inheritdoc />
    public void StoreStopReason(ApplicationService applicationService,
        ApplicationServiceStopReason stopReason,
        TimeSpan? requestedStartTimeSpan = null)
    {
        // StopDateTime is UTC, so any reader comparing it with RequestedStartTimeSpan or the
        // current time must also work in UTC.
        ApplicationServiceStopInfo applicationServiceStopInfo = new ApplicationServiceStopInfo
        {
            StopReason = stopReason,
            StopDateTime = _environmentInfoService.CurrentUtcDateTime,
            RequestedStartTimeSpan = requestedStartTimeSpan,
        };

        var json = _jsonSerializer.Serialize(applicationServiceStopInfo);

        // Writing replaces any earlier record for the same service, including one that could not
        // be deserialized.
        StoreSharedValue(applicationService, json);
    }

    /// <inheritdoc />
    public bool TryGetStopInfo(ApplicationService applicationService, out ApplicationServiceStopInfo? applicationServiceStopInfo)
    {
        // A missing or empty value skips deserialization entirely and goes straight to the false
        // result.
        if (TryGetStoredSharedValue(applicationService, out var json))
        {
            try
            {
                applicationServiceStopInfo = _jsonSerializer.Deserialize<ApplicationServiceStopInfo>(json);
                return true;
            }
            catch (Exception ex) when (ex.IsCatchableExceptionType())
            {
                // A corrupt value is only logged here and stays in the registry, so every later
                // read fails the same way until ResetStopReason or StoreStopReason replaces it;
                // exceptions that fail the filter propagate to the caller.
                LoggerContext.Current.LogWarning($"Failed to read {applicationService} Stop Info.", ex);
            }
        }

        // Reached both when no record exists and when it could not be read, so callers cannot tell
        // these two cases apart.
        applicationServiceStopInfo = null;
        return false;
    }

    /// <inheritdoc />
    public void ResetStopReason(ApplicationService applicationService)
    {
        DeleteStoredSharedValue(applicationService);
    }

    private void StoreSharedValue(ApplicationService applicationService, string value)
    {
        var registryValueName = GetRegistryValueName(applicationService);

        // The key is checked on every store so that SetRegistryValue always writes under an
        // existing key.
        CreateRegistryKeyIfNotExists();

        _registryEditor.SetRegistryValue(
            ConnectorMonitoringRegistryKeyName,
            registryValueName,
            value,
            RegistryHive.LocalMachine,
            false);
    }

    private void CreateRegistryKeyIfNotExists()
    {
        if (!_registryEditor.CheckRegistryKeyExists(
                ConnectorMonitoringRegistryKeyName,
                RegistryHive.LocalMachine,
                false))
        {
            _registryEditor.CreateRegistryKey(
                ConnectorMonitoringRegistryKeyName,
                RegistryHive.LocalMachine,
                false);
        }
    }

    /// <summary>
    /// Only this service's value is deleted; the key stays so the other service's record survives.
    /// </summary>
    private void DeleteStoredSharedValue(ApplicationService applicationService)
    {
        // When the key is absent there is nothing to delete, and the call returns without
        // resolving the value name.
        if (_registryEditor.CheckRegistryKeyExists(
                ConnectorMonitoringRegistryKeyName,
                RegistryHive.LocalMachine,
                false))
        {
            var registryValueName = GetRegistryValueName(applicationService);

            _registryEditor.DeleteRegistryValue(
                ConnectorMonitoringRegistryKeyName,
                registryValueName,
                RegistryHive.LocalMachine,
                false);
        }
    }

    private bool TryGetStoredSharedValue(ApplicationService applicationService, out string value)
    {
        var registryValueName = GetRegistryValueName(applicationService);

        value = _registryEditor.GetRegistryValue<string>(
            ConnectorMonitoringRegistryKeyName,
            registryValueName,
            RegistryHive.LocalMachine,
            false);

        // An empty string counts as no record, the same as a value that does not exist.
        return !string.IsNullOrEmpty(value);
    }

    private static string GetRegistryValueName(ApplicationService applicationService)
    {
        // For example, ConciergeLinkSyncService maps to ClSyncServiceStopInfo. Any other value
        // throws ArgumentOutOfRangeException; storing and reading throw before touching the
        // registry, while reset throws only when the key exists.
        return applicationService switch
        {
            ApplicationService.Connector => ConnectorStopInfoRegistryValueName,
            ApplicationService.ConciergeLinkSyncService => ClSyncServiceStopInfoRegistryValueName,
            _ => throw new ArgumentOutOfRangeException(nameof(applicationService), applicationService, null)
        };
    }
}
